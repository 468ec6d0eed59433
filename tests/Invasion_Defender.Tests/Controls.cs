using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Invasion_Defender.Tests
{
    // The player's hands: an SDL virtual Xbox 360 controller, and key presses pushed into SDL's event queue, both read
    // by MonoGame as a real pad and keyboard. SDL2 here is the library MonoGame loaded.
    static class Controls
    {
        static Controls()
        {
            // DllImport "SDL2" is pointed at the handle MonoGame already loaded, so the virtual
            // pad and the pushed events reach the SDL instance the game reads. Returning zero for
            // other names leaves them to the default lookup.
            NativeLibrary.SetDllImportResolver(typeof(Controls).Assembly, (name, assembly, path) =>
                name == "SDL2" ? (IntPtr)typeof(Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null) : IntPtr.Zero);
        }

        public enum Button { A, B, X, Y, Back, Guide, Start, LeftStick, RightStick, LeftShoulder, RightShoulder, Up, Down, Left, Right }
        public enum Axis { LeftX, LeftY, RightX, RightY, LeftTrigger, RightTrigger }

        static IntPtr pad;

        // Plugs a controller into the game that is running; it is unplugged when the game ends.
        public static void AttachPad()
        {
            // Type 1 is SDL's game-controller type. The 6 axes and 15 buttons match Axis and
            // Button, which follow SDL's game-controller order.
            int index = SDL_JoystickAttachVirtual(1, 6, 15, 0);
            pad = SDL_JoystickOpen(index);
            if (pad == IntPtr.Zero)
                throw new InvalidOperationException("SDL gave no virtual controller");
            // A virtual axis starts at raw 0, which the trigger mapping reads as half pulled.
            // Move(…, 0) sends raw -32768.
            Move(Axis.LeftTrigger, 0);
            Move(Axis.RightTrigger, 0);
        }

        public static void Press(Button button) => SDL_JoystickSetVirtualButton(pad, (int)button, 1);

        public static void Release(Button button) => SDL_JoystickSetVirtualButton(pad, (int)button, 0);

        // Full deflection is 1 or -1 (a trigger: 1, released 0); MonoGame's Y axes point up, SDL's down, and SDL maps
        // a trigger's whole raw range onto 0..1.
        public static void Move(Axis axis, float value)
        {
            if (axis == Axis.LeftTrigger || axis == Axis.RightTrigger)
                value = value * 2 - 1;
            else if (axis == Axis.LeftY || axis == Axis.RightY)
                value = -value;
            // For example, 1 gives 32768, clamped to 32767, and -1 gives -32768. LeftY 1 is sent
            // as -32768.
            SDL_JoystickSetVirtualAxis(pad, (int)axis, (short)Math.Clamp(value * 32768, -32768, 32767));
        }

        // A press and release, each held for two drawn frames, as steps of a scenario.
        public static IEnumerable<object> Tap(Keys key)
        {
            KeyDown(key);
            yield return GameRunner.Frames(2);
            KeyUp(key);
            yield return GameRunner.Frames(2);
        }

        public static IEnumerable<object> Push(Button button)
        {
            Press(button);
            yield return GameRunner.Frames(2);
            Release(button);
            yield return GameRunner.Frames(2);
        }

        // The window's close button.
        public static void Quit()
        {
            // 0x100 is SDL_QUIT; 0x300 and 0x301 are key down and key up.
            var e = new KeyEvent { Type = 0x100 };
            SDL_PushEvent(ref e);
        }

        public static void KeyDown(Keys key) => PushKey(0x300, key);

        public static void KeyUp(Keys key) => PushKey(0x301, key);

        static void PushKey(uint type, Keys key)
        {
            // SDL keycodes: a printable key is its lowercase character, so Keys.S becomes 's'. The
            // arrows and shift carry SDL's 0x40000000 scancode bit.
            int sym = key switch
            {
                Keys.Enter => 13,
                Keys.Space => 32,
                Keys.Right => 0x4000004F,
                Keys.Left => 0x40000050,
                Keys.Down => 0x40000051,
                Keys.Up => 0x40000052,
                Keys.LeftShift => 0x400000E1,
                _ => char.ToLowerInvariant((char)key),
            };
            var e = new KeyEvent { Type = type, State = (byte)(type == 0x300 ? 1 : 0), Sym = sym };
            SDL_PushEvent(ref e);
        }

        /// <summary>
        /// SDL_KeyboardEvent inside the 56-byte SDL_Event: type at 0, state at 12, keysym.sym at
        /// 20. The scancode is left 0.
        /// </summary>
        [StructLayout(LayoutKind.Explicit, Size = 56)]
        struct KeyEvent
        {
            [FieldOffset(0)] public uint Type;
            [FieldOffset(12)] public byte State;
            [FieldOffset(20)] public int Sym;
        }

        [DllImport("SDL2")] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
        [DllImport("SDL2")] static extern IntPtr SDL_JoystickOpen(int index);
        [DllImport("SDL2")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);
        [DllImport("SDL2")] static extern int SDL_JoystickSetVirtualAxis(IntPtr joystick, int axis, short value);
        [DllImport("SDL2")] static extern int SDL_PushEvent(ref KeyEvent e);
    }
}
