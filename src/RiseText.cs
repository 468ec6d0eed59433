/*
 * Shows a floating label tied to a 3D world point. Update projects the point to the screen, ages
 * the label and reports when it has expired. Draw paints the label centred above that screen point
 * with a shadow, rising faster as it ages.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace Invasion_Defender
{
  class RiseText
  { 
    public string text;
    public Color color;
    public Vector3 position;
    public Vector3 projected;
    public float riseLife;
    public GameView gv;
  
    public RiseText(GameView v, Vector3 p, string t, Color c)
    {
      gv = v; text = t; color = c; position = p;
      riseLife = 0f;
      projected = new Vector3();
    }

    public bool Update(GameTime gameTime)
    {
      projected = gv.graphics.GraphicsDevice.Viewport.Project(position, gv.render.projectionMatrix, gv.render.viewMatrix, Matrix.Identity);
      // Ticks are 100 ns, so 30,000,000 ticks is 3 seconds: riseLife goes from 0 to 1 over 3 s,
      // and Update returns true once it reaches 1.
      riseLife+=(gameTime.ElapsedGameTime.Ticks / 30000000f);
      if (riseLife < 1f) return false; else return true;
    }

    public void Draw(SpriteBatch spriteBatch)
    {
      if (GameState.videoBuild) return;
      Vector2 size = gv.font_ingame1.MeasureString(text);
      // The upward offset is (riseLife*30)^2 pixels, e.g. 225 px at riseLife 0.5. This black copy
      // sits 2 px right and down as a shadow under the coloured text.
      spriteBatch.DrawString(gv.font_ingame1, text, new Vector2(projected.X - (size.X / 2) + 2, projected.Y-(float)System.Math.Pow(riseLife*30,2) - (size.Y)+ 2), Color.Black);
      spriteBatch.DrawString(gv.font_ingame1, text, new Vector2(projected.X - (size.X / 2), projected.Y-(float)System.Math.Pow(riseLife*30,2) - (size.Y)), color);
    }
  }
}
