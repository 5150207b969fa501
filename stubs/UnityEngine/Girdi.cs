// Stand-in for the Unity engine's Input System package (not the engine's code): the keyboard and
// the mouse, always attached, a gamepad that a test can add, the controls src/ reads, and
// InputSystem.QueueStateEvent. Queued states are applied at the start of the next frame
// (Motor.KareBasi), before the scripts run; a button was pressed or released this frame when a
// state applied in this frame's input update changed it.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;
using UnityEngine.InputSystem.LowLevel;

namespace UnityEngine.InputSystem
{
    /// <summary>
    /// Each frame hook raises the update count, lets every device clear its per-frame values such
    /// as the mouse delta, then applies the queued states in queue order. A button that goes from
    /// below 0.5 to 0.5 or above in that pass is stamped with the new count.
    /// </summary>
    public static class InputSystem
    {
        static readonly List<(InputDevice aygit, object durum)> kuyruk = new List<(InputDevice, object)>();
        static readonly List<InputDevice> aygitlar = new List<InputDevice>();
        static readonly Keyboard klavye = new Keyboard();
        static readonly Mouse fare = new Mouse();
        /// <summary>Counts the input updates, one a frame; a button keeps the updates that pressed and released it.</summary>
        internal static int guncelleme = 1;

        // Keyboard.current and Mouse.current read the device list here, so touching either runs
        // this constructor and the frame hook is in place before a state can be queued.
        static InputSystem()
        {
            aygitlar.Add(klavye);
            aygitlar.Add(fare);
            Motor.KareBasi += Guncelle;
            Motor.Sifirlandi += Sifirla;
        }

        /// <summary>The last added device of a type: Keyboard.current, Mouse.current, Gamepad.current.</summary>
        internal static T Guncel<T>() where T : InputDevice
        {
            for (int i = aygitlar.Count - 1; i >= 0; i--) if (aygitlar[i] is T t) return t;
            return null;
        }

        public static TDevice AddDevice<TDevice>() where TDevice : InputDevice
        {
            var a = (TDevice)Activator.CreateInstance(typeof(TDevice), true);
            aygitlar.Add(a);
            return a;
        }
        public static void RemoveDevice(InputDevice device)
        {
            aygitlar.Remove(device);
            lock (kuyruk) kuyruk.RemoveAll(o => o.aygit == device);
        }

        public static void QueueStateEvent<TState>(InputDevice device, TState state) where TState : struct
        {
            if (device == null) throw new ArgumentNullException(nameof(device));
            if (!aygitlar.Contains(device)) throw new InvalidOperationException("Cannot queue state event for device '" + device + "' because device has not been added to system");
            if (!device.Uyar(state)) throw new ArgumentException("A " + typeof(TState).Name + " does not fit the device '" + device + "'", nameof(state));
            lock (kuyruk) kuyruk.Add((device, state));
        }

        static void Guncelle()
        {
            guncelleme++;
            (InputDevice aygit, object durum)[] olaylar;
            lock (kuyruk) { olaylar = kuyruk.ToArray(); kuyruk.Clear(); }
            foreach (var a in aygitlar) a.KareBasladi();
            foreach (var o in olaylar) if (aygitlar.Contains(o.aygit)) o.aygit.Uygula(o.durum);
        }

        /// <summary>A new start of the program: no queued states, nothing held, only the keyboard and the mouse.</summary>
        static void Sifirla()
        {
            lock (kuyruk) kuyruk.Clear();
            aygitlar.Clear();
            aygitlar.Add(klavye);
            aygitlar.Add(fare);
            klavye.Bosalt();
            fare.Bosalt();
        }
    }

    public class InputDevice
    {
        readonly List<ButtonControl> dugmeler = new List<ButtonControl>();
        readonly List<Vector2Control> ikililer = new List<Vector2Control>();

        internal InputDevice() { }
        internal T Ekle<T>(T d) where T : ButtonControl { dugmeler.Add(d); return d; }
        internal Vector2Control Ekle(Vector2Control v) { ikililer.Add(v); return v; }
        internal void Bosalt()
        {
            foreach (var d in dugmeler) d.Bosalt();
            foreach (var v in ikililer) v.deger = Vector2.zero;
        }

        internal virtual bool Uyar(object durum) => false;
        internal virtual void Uygula(object durum) { }
        internal virtual void KareBasladi() { }
    }

    // The numbers are the engine's; each one is the key's bit in KeyboardState.
    public enum Key
    {
        None = 0, Space = 1, A = 15, B = 16, C = 17, D = 18, R = 32, S = 33, V = 36, W = 37,
        Digit1 = 41, Digit2 = 42, Digit3 = 43, Digit4 = 44, Digit5 = 45, Digit6 = 46, Digit7 = 47, Digit8 = 48, Digit9 = 49, Digit0 = 50,
        LeftShift = 51, LeftCtrl = 55, LeftArrow = 61, RightArrow = 62, UpArrow = 63, DownArrow = 64,
        NumpadDivide = 78, NumpadMultiply = 79, NumpadPlus = 80, NumpadMinus = 81, F1 = 94, F2 = 95, F3 = 96
    }

    public class Keyboard : InputDevice
    {
        readonly KeyControl[] tuslar = new KeyControl[KeyboardState.TusSayisi];

        internal Keyboard() { for (int i = 1; i < tuslar.Length; i++) tuslar[i] = Ekle(new KeyControl()); }
        public static Keyboard current => InputSystem.Guncel<Keyboard>();

        /// <summary>
        /// Key.None gives null here, because slot 0 is never filled; the engine's Keyboard indexer
        /// throws ArgumentOutOfRangeException for it.
        /// </summary>
        public KeyControl this[Key key] => tuslar[(int)key];
        public KeyControl spaceKey => this[Key.Space];
        public KeyControl aKey => this[Key.A];
        public KeyControl bKey => this[Key.B];
        public KeyControl cKey => this[Key.C];
        public KeyControl dKey => this[Key.D];
        public KeyControl rKey => this[Key.R];
        public KeyControl sKey => this[Key.S];
        public KeyControl vKey => this[Key.V];
        public KeyControl wKey => this[Key.W];
        public KeyControl digit1Key => this[Key.Digit1];
        public KeyControl digit2Key => this[Key.Digit2];
        public KeyControl digit3Key => this[Key.Digit3];
        public KeyControl digit4Key => this[Key.Digit4];
        public KeyControl digit5Key => this[Key.Digit5];
        public KeyControl digit6Key => this[Key.Digit6];
        public KeyControl digit7Key => this[Key.Digit7];
        public KeyControl digit8Key => this[Key.Digit8];
        public KeyControl digit9Key => this[Key.Digit9];
        public KeyControl digit0Key => this[Key.Digit0];
        public KeyControl leftShiftKey => this[Key.LeftShift];
        public KeyControl leftCtrlKey => this[Key.LeftCtrl];
        public KeyControl leftArrowKey => this[Key.LeftArrow];
        public KeyControl rightArrowKey => this[Key.RightArrow];
        public KeyControl upArrowKey => this[Key.UpArrow];
        public KeyControl downArrowKey => this[Key.DownArrow];
        public KeyControl numpadDivideKey => this[Key.NumpadDivide];
        public KeyControl numpadMultiplyKey => this[Key.NumpadMultiply];
        public KeyControl numpadPlusKey => this[Key.NumpadPlus];
        public KeyControl numpadMinusKey => this[Key.NumpadMinus];
        public KeyControl f1Key => this[Key.F1];
        public KeyControl f2Key => this[Key.F2];
        public KeyControl f3Key => this[Key.F3];

        internal override bool Uyar(object durum) => durum is KeyboardState;
        internal override void Uygula(object durum)
        {
            var d = (KeyboardState)durum;
            for (int i = 1; i < tuslar.Length; i++) tuslar[i].Yaz(d.Basili(i) ? 1f : 0f);
        }
    }

    public class Mouse : InputDevice
    {
        internal Mouse()
        {
            leftButton = Ekle(new ButtonControl());
            rightButton = Ekle(new ButtonControl());
            delta = Ekle(new Vector2Control());
        }
        public static Mouse current => InputSystem.Guncel<Mouse>();

        public ButtonControl leftButton { get; }
        public ButtonControl rightButton { get; }
        /// <summary>The movement of this frame: the deltas of its states add up and it is zero again next frame.</summary>
        public Vector2Control delta { get; }

        internal override bool Uyar(object durum) => durum is MouseState;
        internal override void KareBasladi() => delta.deger = Vector2.zero;
        internal override void Uygula(object durum)
        {
            var d = (MouseState)durum;
            leftButton.Yaz(d.Basili(MouseButton.Left) ? 1f : 0f);
            rightButton.Yaz(d.Basili(MouseButton.Right) ? 1f : 0f);
            delta.deger += d.delta;
        }
    }

    public class Gamepad : InputDevice
    {
        internal Gamepad()
        {
            leftStick = Ekle(new Vector2Control());
            rightStick = Ekle(new Vector2Control());
            buttonSouth = Ekle(new ButtonControl());
            buttonEast = Ekle(new ButtonControl());
            leftTrigger = Ekle(new ButtonControl());
        }
        /// <summary>Null until a test adds a gamepad with InputSystem.AddDevice.</summary>
        public static Gamepad current => InputSystem.Guncel<Gamepad>();

        public Vector2Control leftStick { get; }
        public Vector2Control rightStick { get; }
        public ButtonControl buttonSouth { get; }
        public ButtonControl buttonEast { get; }
        /// <summary>Analog: pressed from 0.5 on.</summary>
        public ButtonControl leftTrigger { get; }

        internal override bool Uyar(object durum) => durum is GamepadState;
        internal override void Uygula(object durum)
        {
            var d = (GamepadState)durum;
            leftStick.deger = OluBolge(d.leftStick);
            rightStick.deger = OluBolge(d.rightStick);
            buttonSouth.Yaz(d.Basili(GamepadButton.South) ? 1f : 0f);
            buttonEast.Yaz(d.Basili(GamepadButton.East) ? 1f : 0f);
            leftTrigger.Yaz(d.leftTrigger);
        }

        /// <summary>The engine's default stick dead zone: below 0.125 is nothing, 0.125..0.925 is stretched to 0..1.</summary>
        static Vector2 OluBolge(Vector2 v)
        {
            float m = v.magnitude;
            if (m < 0.125f) return Vector2.zero;
            return v * (Mathf.Min((m - 0.125f) / 0.8f, 1f) / m);
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class AxisControl
    {
        internal float deger;
        internal AxisControl() { }
    }

    public class ButtonControl : AxisControl
    {
        int basildi;     // the input update that last pressed it

        internal ButtonControl() { }
        public bool isPressed => deger >= 0.5f;
        /// <summary>
        /// This stub has no wasReleasedThisFrame, which the engine's ButtonControl offers.
        /// </summary>
        public bool wasPressedThisFrame => basildi == InputSystem.guncelleme;

        internal void Yaz(float v)
        {
            bool once = isPressed;
            deger = v;
            if (!once && isPressed) basildi = InputSystem.guncelleme;
        }
        internal void Bosalt() { deger = 0f; basildi = 0; }
    }

    public class KeyControl : ButtonControl
    {
        internal KeyControl() { }
    }

    public class Vector2Control
    {
        internal Vector2 deger;
        internal Vector2Control() { }
        public Vector2 ReadValue() => deger;
    }
}

namespace UnityEngine.InputSystem.LowLevel
{
    /// <summary>One bit a key, numbered by the Key enum, as in the engine's 14-byte layout.</summary>
    public struct KeyboardState
    {
        internal const int TusSayisi = 112;
        ulong alt, ust;     // bits 0..63 and 64..111

        public KeyboardState(params Key[] keys)
        {
            alt = ust = 0;
            foreach (var k in keys)
            {
                int i = (int)k;
                if (i < 0 || i >= TusSayisi) throw new ArgumentOutOfRangeException(nameof(keys));
                if (i < 64) alt |= 1UL << i; else ust |= 1UL << (i - 64);
            }
        }
        internal bool Basili(int i) => ((i < 64 ? alt >> i : ust >> (i - 64)) & 1) != 0;
    }

    public enum MouseButton { Left, Right }

    public struct MouseState
    {
        public Vector2 delta;
        public ushort buttons;
        public MouseState WithButton(MouseButton button, bool state = true)
        {
            ushort bit = (ushort)(1 << (int)button);
            buttons = state ? (ushort)(buttons | bit) : (ushort)(buttons & ~bit);
            return this;
        }
        internal bool Basili(MouseButton b) => (buttons & (1 << (int)b)) != 0;
    }

    // The numbers are the engine's bits of GamepadState.buttons.
    public enum GamepadButton { East = 5, South = 6 }

    public struct GamepadState
    {
        public uint buttons;
        public Vector2 leftStick, rightStick;
        public float leftTrigger;
        public GamepadState WithButton(GamepadButton button, bool value = true)
        {
            uint bit = 1u << (int)button;
            buttons = value ? buttons | bit : buttons & ~bit;
            return this;
        }
        internal bool Basili(GamepadButton b) => (buttons & (1u << (int)b)) != 0;
    }
}
