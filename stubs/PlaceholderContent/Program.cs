// Writes the blank placeholder content of Invasion Defender, whose art, sounds, music, fonts and effects are
// missing, as MonoGame .xnb files: flat grey textures, a unit cube for every model, silent sounds, songs that point
// at one silent .ogg, sprite fonts rasterised from DejaVu Sans, and two plain GLSL effects in MonoGame's MGFX
// format that hold every parameter and technique the game names (a renderer is not rebuilt).
// Run again from the checkout: dotnet run --project stubs/PlaceholderContent -- src/Content
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using StbTrueTypeSharp;

static class PlaceholderContent
{
    // Every asset the game loads, spelt as the code spells it.
    static readonly (string Type, string Name)[] Assets =
    {
            ("Texture2D", "airicon"),
            ("Texture2D", "alpha001"),
            ("Texture2D", "alphaHUD"),
            ("Texture2D", "APC_diff"),
            ("Texture2D", "arrowtile"),
            ("Texture2D", "Backdrop1"),
            ("Texture2D", "blackbar"),
            ("Texture2D", "boosttower_diff"),
            ("Texture2D", "boostUnlock"),
            ("Texture2D", "bullet1"),
            ("Texture2D", "bullet2"),
            ("Texture2D", "canyonUnlock"),
            ("Texture2D", "CapLeft"),
            ("Texture2D", "CapRight"),
            ("Texture2D", "carpetUnlock"),
            ("Texture2D", "cloud"),
            ("Texture2D", "Command"),
            ("Texture2D", "cursorOutline"),
            ("Texture2D", "dockUnlock"),
            ("Texture2D", "enemyair_diff"),
            ("Texture2D", "explodedecal"),
            ("Texture2D", "explosionNew"),
            ("Texture2D", "fire1"),
            ("Texture2D", "Flametower_diff"),
            ("Texture2D", "Guntower_diff"),
            ("Texture2D", "hardcoreUnlock"),
            ("Texture2D", "healer"),
            ("Texture2D", "Hud_Flicker"),
            ("Texture2D", "Hud_panel"),
            ("Texture2D", "Hud_panel_Back"),
            ("Texture2D", "HUDScreen"),
            ("Texture2D", "JEEP_diff"),
            ("Texture2D", "large_back"),
            ("Texture2D", "large_bumper_left"),
            ("Texture2D", "large_bumper_right"),
            ("Texture2D", "large_dpad"),
            ("Texture2D", "large_face_a"),
            ("Texture2D", "large_face_b"),
            ("Texture2D", "large_face_x"),
            ("Texture2D", "large_face_y"),
            ("Texture2D", "large_start"),
            ("Texture2D", "large_thumbstick_left"),
            ("Texture2D", "large_thumbstick_right"),
            ("Texture2D", "large_trigger_left"),
            ("Texture2D", "large_trigger_right"),
            ("Texture2D", "Lasertower_diff"),
            ("Texture2D", "lifeCounter"),
            ("Texture2D", "logo"),
            ("Texture2D", "lvl1_container_cranes_diff"),
            ("Texture2D", "lvl1_container_enviro_diff"),
            ("Texture2D", "lvl1_container_terrain"),
            ("Texture2D", "lvl1_container_vicles_diff"),
            ("Texture2D", "lvl1_containerport_container_diff"),
            ("Texture2D", "lvl2_canyon-rocks_diff"),
            ("Texture2D", "lvl2_canyon_enviroment1_texture"),
            ("Texture2D", "lvl2_canyon_enviroment2"),
            ("Texture2D", "lvl2_canyon_terrain"),
            ("Texture2D", "lvl3_countryside_foilage"),
            ("Texture2D", "lvl3_countryside_terrain_texture"),
            ("Texture2D", "lvl3_countryside_wheattiled"),
            ("Texture2D", "mflash"),
            ("Texture2D", "missiletower_diff"),
            ("Texture2D", "nukeUnlock"),
            ("Texture2D", "plasma1"),
            ("Texture2D", "radius"),
            ("Texture2D", "SAMtower_diff"),
            ("Texture2D", "shadow1"),
            ("Texture2D", "shieldUnlock"),
            ("Texture2D", "sky"),
            ("Texture2D", "smoke1"),
            ("Texture2D", "snow1"),
            ("Texture2D", "soldier_diff"),
            ("Texture2D", "spanner_diff"),
            ("Texture2D", "splash1"),
            ("Texture2D", "Star"),
            ("Texture2D", "stuntower_diff"),
            ("Texture2D", "stunUnlock"),
            ("Texture2D", "SuperBar"),
            ("Texture2D", "SuperFill"),
            ("Texture2D", "superweapon_diff"),
            ("Texture2D", "tankicon"),
            ("Texture2D", "tanks_diff"),
            ("Texture2D", "tanktrack_diff"),
            ("Texture2D", "tutorialpopup"),
            ("Texture2D", "wall_diff"),
            ("Texture2D", "water001"),
            ("Texture2D", "waterbump"),
            ("Texture2D", "whiteOut"),
            ("Model", "Boosttower_X"),
            ("Model", "enemy_apc1"),
            ("Model", "enemy_apc2"),
            ("Model", "enemy_Blackhawk"),
            ("Model", "enemy_humvee"),
            ("Model", "enemy_jeep"),
            ("Model", "enemy_lighttank"),
            ("Model", "enemy_raptor"),
            ("Model", "enemy_shilka"),
            ("Model", "enemy_tank"),
            ("Model", "enemy_UAV"),
            ("Model", "flametower_lvl1_X"),
            ("Model", "flametower_lvl2_X"),
            ("Model", "flametower_lvl3_X"),
            ("Model", "flametower_lvl4_X"),
            ("Model", "flametower_lvl5_X"),
            ("Model", "Guntower_lvl1_X"),
            ("Model", "Guntower_lvl2_X"),
            ("Model", "Guntower_lvl3_X"),
            ("Model", "Guntower_lvl4_X"),
            ("Model", "Guntower_lvl5_X"),
            ("Model", "Healthtower_X"),
            ("Model", "Lasertower_lvl1_X"),
            ("Model", "Lasertower_lvl2_X"),
            ("Model", "Lasertower_lvl3_X"),
            ("Model", "Lasertower_lvl4_X"),
            ("Model", "Lasertower_lvl5_X"),
            ("Model", "Missiletower_lvl1_X"),
            ("Model", "Missiletower_lvl2_X"),
            ("Model", "Missiletower_lvl3_X"),
            ("Model", "Missiletower_lvl4_X"),
            ("Model", "Missiletower_lvl5_X"),
            ("Model", "SAMtower_lvl1_X"),
            ("Model", "SAMtower_lvl2_X"),
            ("Model", "SAMtower_lvl3_X"),
            ("Model", "SAMtower_lvl4_X"),
            ("Model", "SAMtower_lvl5_X"),
            ("Model", "Sheildtower_X"),
            ("Model", "spanner"),
            ("Model", "Stuntower_lvl1_X"),
            ("Model", "Stuntower_lvl2_X"),
            ("Model", "Stuntower_lvl3_X"),
            ("Model", "Stuntower_lvl4_X"),
            ("Model", "Stuntower_lvl5_X"),
            ("Model", "Superweapon_bomb"),
            ("Model", "Superweapon_carpbomb"),
            ("Model", "Superweapon_nuke"),
            ("Model", "Terrain_Model1"),
            ("Model", "Terrain_Model2"),
            ("Model", "Terrain_Model3"),
            ("Model", "Wall_lvl5"),
            ("Model", "Wall_lvl5_L"),
            ("Model", "Wall_lvl5_T"),
            ("Model", "Wall_lvl5_X"),
            ("SoundEffect", "blip1"),
            ("SoundEffect", "CanyonAmbience"),
            ("SoundEffect", "destroy"),
            ("SoundEffect", "DockAmbience"),
            ("SoundEffect", "explode1"),
            ("SoundEffect", "FarmAmbience"),
            ("SoundEffect", "freezeray"),
            ("SoundEffect", "lostlife"),
            ("SoundEffect", "medal"),
            ("SoundEffect", "MenuBlip1"),
            ("SoundEffect", "menublip1"),
            ("SoundEffect", "menublip2"),
            ("SoundEffect", "nextwave"),
            ("SoundEffect", "placement"),
            ("SoundEffect", "sell"),
            ("SoundEffect", "shoot1"),
            ("SoundEffect", "shoot2"),
            ("SoundEffect", "shoot3"),
            ("SoundEffect", "upgrade"),
            ("Song", "dancy2"),
            ("Song", "gameTheme1a"),
            ("Song", "GameTheme2a"),
            ("Song", "Toxicity"),
            ("SpriteFont", "Arial14"),
            ("SpriteFont", "Pericles"),
            ("SpriteFont", "PericlesSmall"),
            ("SpriteFont", "PericlesVBIG"),
            ("SpriteFont", "PericlesVSmall"),
            ("Effect", "effects"),
            ("Effect", "partEffect"),
    };

    static readonly Dictionary<string, int> FontSizes = new()
    {
        ["Arial14"] = 14, ["Pericles"] = 20, ["PericlesSmall"] = 16, ["PericlesVSmall"] = 13, ["PericlesVBIG"] = 34,
    };

    const string Reader = "Microsoft.Xna.Framework.Content.";
    const string SilentSong = "silence.ogg";

    static void Main(string[] args)
    {
        string dir = args.Length > 0 ? args[0] : "src/Content";
        Directory.CreateDirectory(dir);
        foreach (var (type, name) in Assets)
        {
            string path = Path.Combine(dir, name + ".xnb");
            switch (type)
            {
                // Every texture is one 64×64 image: all 4096 pixels are RGB 128 grey, and every
                // fourth byte (i % 4 == 3) is alpha, set to 255.
                case "Texture2D": WriteXnb(path, new[] { "Texture2DReader" }, 0, w => WriteTexture(w, 64, 64, Enumerable.Repeat((byte)128, 64 * 64 * 4).Select((b, i) => i % 4 == 3 ? (byte)255 : b).ToArray())); break;
                case "Model": WriteXnb(path, new[] { "ModelReader", "StringReader", "VertexBufferReader", "VertexDeclarationReader", "IndexBufferReader" }, 2, WriteCube); break;
                case "SoundEffect": WriteXnb(path, new[] { "SoundEffectReader" }, 0, WriteSilence); break;
                // The length is written as an int object, read by Int32Reader (type id 2), and is
                // 1000 ms for every song.
                case "Song": WriteXnb(path, new[] { "SongReader", "Int32Reader" }, 0, w => { w.Write(SilentSong); w.Write7BitEncodedInt(2); w.Write(1000); }); break;
                case "SpriteFont": WriteXnb(path, new[] { "SpriteFontReader", "Texture2DReader", "ListReader`1[[Microsoft.Xna.Framework.Rectangle, Microsoft.Xna.Framework]]", "RectangleReader", "ListReader`1[[System.Char, mscorlib]]", "CharReader", "ListReader`1[[Microsoft.Xna.Framework.Vector3, Microsoft.Xna.Framework]]", "Vector3Reader" }, 0, w => WriteFont(w, FontSizes[name])); break;
                case "Effect": WriteXnb(path, new[] { "EffectReader" }, 0, w => { byte[] code = name == "partEffect" ? ParticleEffect() : MainEffect(); w.Write(code.Length); w.Write(code); }); break;
            }
        }
        Console.WriteLine("Wrote " + Assets.Length + " placeholders to " + dir);
    }

    static void WriteXnb(string path, string[] readers, int sharedResources, Action<BinaryWriter> writeContent)
    {
        var body = new MemoryStream();
        using (var w = new BinaryWriter(body, Encoding.UTF8, true))
        {
            w.Write7BitEncodedInt(readers.Length);
            foreach (string reader in readers)
            {
                w.Write(Reader + reader);
                w.Write(0);
            }
            w.Write7BitEncodedInt(sharedResources);
            // Type ids count from 1, 0 meaning null, so 1 reads the main asset with the first
            // reader listed.
            w.Write7BitEncodedInt(1);
            writeContent(w);
        }
        using var file = new BinaryWriter(File.Create(path));
        file.Write(Encoding.ASCII.GetBytes("XNBd"));
        file.Write((byte)5);
        file.Write((byte)0);
        // The size counts the whole file, hence the 10 header bytes (four-byte tag, version,
        // flags, this int); flags 0 leaves the body uncompressed.
        file.Write((int)body.Length + 10);
        file.Write(body.ToArray());
    }

    static void WriteTexture(BinaryWriter w, int width, int height, byte[] rgba)
    {
        w.Write(0); // SurfaceFormat.Color
        w.Write(width);
        w.Write(height);
        w.Write(1);
        w.Write(rgba.Length);
        w.Write(rgba);
    }

    static void WriteSilence(BinaryWriter w)
    {
        // 0.1 s of 16-bit mono silence: 22050 / 10 × 2 = 4410 zero bytes.
        const int rate = 22050, bytes = rate / 10 * 2;
        w.Write(18);
        w.Write((short)1); w.Write((short)1); w.Write(rate); w.Write(rate * 2); w.Write((short)2); w.Write((short)16); w.Write((short)0);
        w.Write(bytes);
        w.Write(new byte[bytes]);
        w.Write(0);
        w.Write(0);
        // Loop start and length 0, and a duration of 100 ms to match those 4410 bytes.
        w.Write(100);
    }

    // A unit cube: one bone, one mesh named "Body" with positions, normals and texture coordinates.
    static void WriteCube(BinaryWriter w)
    {
        w.Write(1u);
        w.Write7BitEncodedInt(2); w.Write("Root");
        foreach (float f in new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }) w.Write(f);
        w.Write((byte)0); w.Write(0u);
        w.Write(1);
        w.Write7BitEncodedInt(2); w.Write("Body");
        w.Write((byte)1);
        // Bounding sphere at the centre, radius 0.87, just over the 0.866 (√0.75) from centre to
        // each corner.
        w.Write(0f); w.Write(0f); w.Write(0f); w.Write(0.87f);
        w.Write7BitEncodedInt(0);
        w.Write(1);
        w.Write(0); w.Write(24); w.Write(0); w.Write(12);
        w.Write7BitEncodedInt(0);
        // Shared resource 1 is the vertex buffer and 2 the index buffer; 0 gives the part no
        // effect.
        w.Write7BitEncodedInt(1); w.Write7BitEncodedInt(2); w.Write7BitEncodedInt(0);
        w.Write((byte)1);
        w.Write7BitEncodedInt(0);

        w.Write7BitEncodedInt(3);
        // Stride 32 = 12 position + 12 normal + 8 texture-coordinate bytes, at offsets 0, 12 and
        // 24.
        w.Write(32); w.Write(3);
        foreach (int[] e in new[] { new[] { 0, 2, 0 }, new[] { 12, 2, 3 }, new[] { 24, 1, 2 } }) { w.Write(e[0]); w.Write(e[1]); w.Write(e[2]); w.Write(0); }
        w.Write(24u);
        var indices = new List<short>();
        foreach (var n in new[] { (1, 0, 0), (-1, 0, 0), (0, 1, 0), (0, -1, 0), (0, 0, 1), (0, 0, -1) })
        {
            var normal = new[] { n.Item1, n.Item2, n.Item3 };
            int a = Array.FindIndex(normal, v => v != 0), b = (a + 1) % 3, c = (a + 2) % 3;
            // Four vertices per face are already written, so the fifth face, after 24 indices,
            // starts at vertex 16.
            short first = (short)(indices.Count / 6 * 4);
            for (int corner = 0; corner < 4; corner++)
            {
                var p = new float[3];
                p[a] = 0.5f * normal[a];
                p[b] = corner == 1 || corner == 2 ? 0.5f : -0.5f;
                // Scaling by the normal's sign mirrors negative faces, so every face's corners run
                // counter-clockwise seen from outside.
                p[c] = (corner >= 2 ? 0.5f : -0.5f) * normal[a];
                foreach (float f in p) w.Write(f);
                foreach (int f in normal) w.Write((float)f);
                w.Write(p[b] + 0.5f); w.Write(corner >= 2 ? 1f : 0f);
            }
            indices.AddRange(new[] { first, (short)(first + 1), (short)(first + 2), first, (short)(first + 2), (short)(first + 3) });
        }
        w.Write7BitEncodedInt(5);
        w.Write(true);
        w.Write(indices.Count * 2);
        foreach (short i in indices) w.Write(i);
    }

    // Printable ASCII and the copyright sign, '?' standing in for any other character.
    static unsafe void WriteFont(BinaryWriter w, int pixelHeight)
    {
        // Every font comes from this one file at a fixed path, whatever its name;
        // File.ReadAllBytes throws where it is absent.
        var font = StbTrueType.CreateFont(File.ReadAllBytes("/usr/share/fonts/truetype/dejavu/DejaVuSans.ttf"), 0);
        float scale = StbTrueType.stbtt_ScaleForPixelHeight(font, pixelHeight);
        int ascent, descent, lineGap;
        StbTrueType.stbtt_GetFontVMetrics(font, &ascent, &descent, &lineGap);
        int baseline = (int)Math.Ceiling(ascent * scale);
        char[] chars = Enumerable.Range(32, 95).Append(169).Select(c => (char)c).ToArray();
        const int width = 512;
        var glyphs = new List<int[]>();
        var pixels = new List<byte[]>();
        int x = 1, y = 1, rowHeight = 0;
        foreach (char ch in chars)
        {
            int x0, y0, x1, y1, advance, lsb;
            StbTrueType.stbtt_GetCodepointBitmapBox(font, ch, scale, scale, &x0, &y0, &x1, &y1);
            StbTrueType.stbtt_GetCodepointHMetrics(font, ch, &advance, &lsb);
            int gw = x1 - x0, gh = y1 - y0;
            var bitmap = new byte[Math.Max(gw * gh, 1)];
            fixed (byte* b = bitmap) StbTrueType.stbtt_MakeCodepointBitmap(font, b, gw, gh, gw, scale, scale, ch);
            // A glyph that would pass the 512-pixel edge starts a new row below the tallest glyph
            // of the current one, with a 1-pixel gap.
            if (x + gw + 1 > width) { x = 1; y += rowHeight + 1; rowHeight = 0; }
            int adv = (int)Math.Round(advance * scale);
            // Left bearing x0 and right bearing adv − x0 − gw sum with the width to the rounded
            // advance; baseline + y0 puts the glyph's top below the line's top.
            glyphs.Add(new[] { x, y, gw, gh, baseline + y0, x0, adv - x0 - gw });
            pixels.Add(bitmap);
            x += gw + 1;
            rowHeight = Math.Max(rowHeight, gh);
        }
        int height = y + rowHeight + 1;
        var rgba = new byte[width * height * 4];
        for (int g = 0; g < glyphs.Count; g++)
            for (int row = 0; row < glyphs[g][3]; row++)
                for (int col = 0; col < glyphs[g][2]; col++)
                {
                    byte a = pixels[g][row * glyphs[g][2] + col];
                    int o = ((glyphs[g][1] + row) * width + glyphs[g][0] + col) * 4;
                    rgba[o] = rgba[o + 1] = rgba[o + 2] = rgba[o + 3] = a;
                }
        w.Write7BitEncodedInt(2);
        WriteTexture(w, width, height, rgba);
        w.Write7BitEncodedInt(3); w.Write(glyphs.Count);
        foreach (int[] g in glyphs) { w.Write(g[0]); w.Write(g[1]); w.Write(g[2]); w.Write(g[3]); }
        w.Write7BitEncodedInt(3); w.Write(glyphs.Count);
        foreach (int[] g in glyphs) { w.Write(0); w.Write(g[4]); w.Write(g[2]); w.Write(g[3]); }
        w.Write7BitEncodedInt(5); w.Write(chars.Length);
        foreach (char ch in chars) w.Write(ch);
        w.Write((int)Math.Ceiling((ascent - descent + lineGap) * scale));
        w.Write(0f);
        w.Write7BitEncodedInt(7); w.Write(glyphs.Count);
        foreach (int[] g in glyphs) { w.Write((float)g[5]); w.Write((float)g[2]); w.Write((float)g[6]); }
        w.Write(true);
        w.Write('?');
    }

    // MGFX, version 10, OpenGL profile.
    enum Kind { Matrix, Vector3, Vector3Array, Vector4, Float, Bool, Texture }

    static byte[] MainEffect()
    {
        var parameters = new (string, Kind)[]
        {
            ("xWorld", Kind.Matrix), ("xView", Kind.Matrix), ("xProjection", Kind.Matrix), ("xLightDirection", Kind.Vector3), ("xAmbient", Kind.Float),
            ("xTint", Kind.Vector4), ("xReflectionView", Kind.Matrix), ("WVPMatrix", Kind.Matrix),
            ("xCameraPos", Kind.Vector3), ("xEyeVec", Kind.Vector3), ("xWindDirection", Kind.Vector3), ("xLightPos", Kind.Vector3Array), ("xLightCol", Kind.Vector3Array),
            ("xAlpha", Kind.Float), ("xBuildPercent", Kind.Float), ("xSin", Kind.Float), ("xTime", Kind.Float), ("xWaveHeight", Kind.Float), ("xWaveLength", Kind.Float),
            ("xWindForce", Kind.Float), ("xWobble", Kind.Float), ("xShimmer", Kind.Float), ("xSpecialModel", Kind.Float),
            ("xEnableGlowLighting", Kind.Bool), ("xEnableShadow", Kind.Bool),
            ("envMap", Kind.Texture), ("mTexture", Kind.Texture), ("xTexture", Kind.Texture), ("xReflectionMap", Kind.Texture), ("xShadowMap", Kind.Texture), ("xShadowMap2", Kind.Texture), ("xWaterBumpMap", Kind.Texture),
        };
        string vs = @"uniform vec4 vs_uniforms_vec4[14];
uniform vec4 posFixup;
attribute vec4 vs_v0;
attribute vec4 vs_v1;
varying float light;
vec4 mul(vec4 v, int m) { return vec4(dot(v, vs_uniforms_vec4[m]), dot(v, vs_uniforms_vec4[m + 1]), dot(v, vs_uniforms_vec4[m + 2]), dot(v, vs_uniforms_vec4[m + 3])); }
void main()
{
    gl_Position = mul(mul(mul(vec4(vs_v0.xyz, 1.0), 0), 4), 8);
    vec3 n = mul(vec4(vs_v1.xyz, 0.0), 0).xyz;
    vec3 l = vs_uniforms_vec4[12].xyz;
    float ambient = vs_uniforms_vec4[13].x;
    light = ambient + (1.0 - ambient) * max(dot(n / max(length(n), 1e-6), -l / max(length(l), 1e-6)), 0.0);
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";
        string ps = @"uniform vec4 ps_uniforms_vec4[1];
varying float light;
void main()
{
    gl_FragColor = vec4(ps_uniforms_vec4[0].rgb * light, ps_uniforms_vec4[0].a);
}
";
        string[] techniques = { "Colored", "Textured_2_0", "Textured_Alpha", "Textured_Model", "Water", "Textured_Terrain_Lit", "Waterfall1", "Waterfall3", "Waterfall4", "Textured_Terrain" };
        // Parameters 0–4 (three matrices, light direction, ambient) fill 3 × 64 + 16 + 16 = 224
        // bytes, the 14 vec4 the vertex shader reads; xTint alone fills the pixel shader's one.
        return Mgfx(unchecked((int)0x1D0E5EFF), parameters, new[] { ("vs_uniforms_vec4", new[] { 0, 1, 2, 3, 4 }), ("ps_uniforms_vec4", new[] { 5 }) }, vs, ps, new[] { "vs_v0", "vs_v1" }, techniques);
    }

    static byte[] ParticleEffect()
    {
        var parameters = new List<(string, Kind)> { ("WVPMatrix", Kind.Matrix), ("timer", Kind.Float), ("Additive", Kind.Float) };
        for (int i = 0; i < 9; i++) parameters.Add(("spriteTex" + i, Kind.Texture));
        string vs = @"uniform vec4 vs_uniforms_vec4[4];
uniform vec4 posFixup;
attribute vec4 vs_v0;
void main()
{
    vec4 p = vec4(vs_v0.xyz, 1.0);
    gl_Position = vec4(dot(p, vs_uniforms_vec4[0]), dot(p, vs_uniforms_vec4[1]), dot(p, vs_uniforms_vec4[2]), dot(p, vs_uniforms_vec4[3]));
    gl_Position.y = gl_Position.y * posFixup.y;
    gl_Position.xy += posFixup.zw * gl_Position.ww;
    gl_Position.z = gl_Position.z * 2.0 - gl_Position.w;
}
";
        string ps = @"void main()
{
    gl_FragColor = vec4(1.0);
}
";
        // Only WVPMatrix reaches the shader, as the 4 vec4 rows it dots with; the other parameters
        // go unused and every pixel is white.
        return Mgfx(0x2A57C1E5, parameters.ToArray(), new[] { ("vs_uniforms_vec4", new[] { 0 }) }, vs, ps, new[] { "vs_v0" }, new[] { "PointSprites_GPUPS" });
    }

    static int Size(Kind kind) => kind == Kind.Matrix ? 64 : 16;

    static byte[] Mgfx(int effectKey, (string Name, Kind Kind)[] parameters, (string Name, int[] Parameters)[] buffers, string vs, string ps, string[] attributes, string[] techniques)
    {
        var stream = new MemoryStream();
        using var w = new BinaryWriter(stream);
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        w.Write((byte)10);
        w.Write((byte)0);
        w.Write(effectKey);

        w.Write(buffers.Length);
        foreach (var buffer in buffers)
        {
            w.Write(buffer.Name);
            w.Write((short)buffer.Parameters.Sum(p => Size(parameters[p].Kind)));
            w.Write(buffer.Parameters.Length);
            int offset = 0;
            foreach (int p in buffer.Parameters)
            {
                w.Write(p);
                w.Write((ushort)offset);
                offset += Size(parameters[p].Kind);
            }
        }

        w.Write(2);
        for (int stage = 0; stage < 2; stage++)
        {
            byte[] code = Encoding.ASCII.GetBytes(stage == 0 ? vs : ps);
            w.Write(stage == 0);
            w.Write(code.Length);
            w.Write(code);
            w.Write((byte)0);
            // The pixel stage is given buffer 1 only when there are two buffers, so the particle
            // effect's pixel shader has none.
            if (stage == 0 || buffers.Length > 1) { w.Write((byte)1); w.Write((byte)stage); } else w.Write((byte)0);
            w.Write((byte)(stage == 0 ? attributes.Length : 0));
            if (stage == 0)
                for (int a = 0; a < attributes.Length; a++)
                {
                    w.Write(attributes[a]);
                    w.Write((byte)(a == 0 ? 0 : 3)); // Position, Normal
                    w.Write((byte)0);
                    w.Write((short)a);
                }
        }

        w.Write(parameters.Length);
        foreach (var (name, kind) in parameters)
            WriteParameter(w, name, kind);

        w.Write(techniques.Length);
        foreach (string technique in techniques)
        {
            w.Write(technique);
            w.Write(0);
            w.Write(1);
            w.Write("P0");
            w.Write(0);
            w.Write(0);
            w.Write(1);
            w.Write(false); w.Write(false); w.Write(false);
        }
        w.Write(Encoding.ASCII.GetBytes("MGFX"));
        return stream.ToArray();
    }

    static void WriteParameter(BinaryWriter w, string name, Kind kind)
    {
        (byte cls, byte type, byte rows, byte cols) = kind switch
        {
            Kind.Matrix => ((byte)2, (byte)3, (byte)4, (byte)4),
            Kind.Vector3 or Kind.Vector3Array => ((byte)1, (byte)3, (byte)1, (byte)3),
            Kind.Vector4 => ((byte)1, (byte)3, (byte)1, (byte)4),
            Kind.Float => ((byte)0, (byte)3, (byte)1, (byte)1),
            Kind.Bool => ((byte)0, (byte)1, (byte)1, (byte)1),
            _ => ((byte)3, (byte)7, (byte)0, (byte)0),
        };
        w.Write(cls); w.Write(type);
        w.Write(name); w.Write("");
        w.Write(0);
        w.Write(rows); w.Write(cols);
        if (kind == Kind.Vector3Array)
        {
            w.Write(50);
            for (int i = 0; i < 50; i++) WriteParameter(w, "", Kind.Vector3);
        }
        else
            w.Write(0);
        w.Write(0);
        if (kind != Kind.Texture && kind != Kind.Vector3Array)
            for (int i = 0; i < rows * cols; i++) w.Write(0f);
    }
}
