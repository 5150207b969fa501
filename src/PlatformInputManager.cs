/*
 * Polls the keyboard, gamepad, mouse, on-screen mobile values and an externally forced override
 * once per frame, in that order, and merges them into one set of read-only properties. The
 * execution order of -100 makes this Update run before scripts with the default order, so they
 * read the current frame's values. Mobile one-shot presses and look deltas are cleared once read,
 * and a forced movement value replaces whatever the earlier sources added. Other code reaches the
 * instance through the static I, which Awake assigns.
 */
using UnityEngine;
using UnityEngine.InputSystem;

namespace ObneRex
{
    /// <summary>
    /// Fiziksel girdiyi tek noktada toplar ve oyuna normalize Hareket / Bakis /
    /// ZiplaBasildi / KayBasildi değerleri olarak verir.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    public class PlatformInputManager : MonoBehaviour
    {
        /// <summary>
        /// Assigned in every Awake, so if there are several instances, the last one to wake is the
        /// one kept.
        /// </summary>
        public static PlatformInputManager I;

        /// <summary>
        /// Negates only the clamped movement vector; look input is left as it is.
        /// </summary>
        public bool TersKontrol;

        /// <summary>
        /// While true, every output is zeroed each frame, exactly as when Ayarlar.I exists and its
        /// Acik is true.
        /// </summary>
        public bool GirdiKilitli;

        // ---------- iç / mobil katmanı ----------
        [HideInInspector] public Vector2 mobilHareket;
        [HideInInspector] public Vector2 mobilBakis;
        /// <summary>
        /// Set by MobilZipla and MobilKay, then read and cleared in Update only while MobilKip is
        /// on.
        /// </summary>
        bool mobilZipla, mobilKay;
        [HideInInspector] public bool mobilDepar;

        // Dışarıdan zorlanan girdi.
        [HideInInspector] public Vector2? zorlaHareket;
        /// <summary>
        /// Read only while zorlaHareket has a value; zorlaZipla and zorlaKay are then cleared, but
        /// zorlaDepar stays set until changed from outside.
        /// </summary>
        [HideInInspector] public bool zorlaZipla;
        [HideInInspector] public bool zorlaKay;
        [HideInInspector] public bool zorlaDepar;

        /// <summary>Normalize hareket (-1..1). W/S + A/D + Gamepad sol + dokunmatik.</summary>
        public Vector2 Hareket { get; private set; }

        /// <summary>Normalize bakış (değişim / frame).</summary>
        public Vector2 Bakis { get; private set; }

        /// <summary>Bu frame'de zıplama basıldı mı?</summary>
        public bool ZiplaBasildi { get; private set; }

        /// <summary>Bu frame'de kayma basıldı mı (crouch)?</summary>
        public bool KayBasildi { get; private set; }

        public bool Depar { get; private set; }

        /// <summary>
        /// A squared threshold of 0.01 means a movement magnitude above 0.1; look input and Depar
        /// do not count.
        /// </summary>
        public bool HerhangiGirdi =>
            Hareket.sqrMagnitude > 0.01f || ZiplaBasildi || KayBasildi;

        // ---------- Mobil kip ----------
        public bool MobilKip { get; private set; }

        public void MobilZipla() => mobilZipla = true;
        public void MobilKay() => mobilKay = true;

        void Awake()
        {
            I = this;
            MobilKip =
                Application.isMobilePlatform
                || GameSettings.Aktif.mobilKontrol;
        }

        /// <summary>Mobil kipi dışarıdan ayarlar (test, menü).</summary>
        public void MobilKipAyarla(bool acik)
        {
            // On a mobile platform the mode cannot be switched off; the cursor is always unlocked
            // here.
            MobilKip = acik || Application.isMobilePlatform;
            ImlecAyarla(false);
        }

        void Update()
        {
            Vector2 h = Vector2.zero;
            Vector2 b = Vector2.zero;
            bool z = false;
            bool k = false;
            bool d = false;

            // ---------- 1. Klavye ----------
            var kb = Keyboard.current;
            if (kb != null)
            {
                if (kb.wKey.isPressed || kb.upArrowKey.isPressed)   h.y += 1f;
                if (kb.sKey.isPressed || kb.downArrowKey.isPressed) h.y -= 1f;
                if (kb.dKey.isPressed || kb.rightArrowKey.isPressed) h.x += 1f;
                if (kb.aKey.isPressed || kb.leftArrowKey.isPressed) h.x -= 1f;
                z |= kb.spaceKey.wasPressedThisFrame;
                k |= kb.leftCtrlKey.wasPressedThisFrame || kb.cKey.wasPressedThisFrame;
                d |= kb.leftShiftKey.isPressed;
            }

            // ---------- 2. Gamepad ----------
            var gp = Gamepad.current;
            if (gp != null)
            {
                Vector2 sol = gp.leftStick.ReadValue();
                // The dead zone compares squared length, so the stick must pass a magnitude of
                // 0.2; for example (0.15, 0.1) has a squared length of 0.0325 and is ignored.
                if (sol.sqrMagnitude > 0.04f) h += sol;

                Vector2 sag = gp.rightStick.ReadValue();
                // Uses unscaled time so look still works when timeScale is 0; a full right tilt at
                // 60 fps adds 180 × 1/60 = 3 per frame.
                if (sag.sqrMagnitude > 0.04f) b += sag * 180f * Time.unscaledDeltaTime;

                z |= gp.buttonSouth.wasPressedThisFrame;
                k |= gp.buttonEast.wasPressedThisFrame;
                d |= gp.leftTrigger.isPressed;
            }

            // ---------- 3. Mouse (desktop pointer) ----------
            var ms = MobilKip ? null : Mouse.current;
            if (ms != null)
            {
                // Sol tık ile imleci kilitle. Ancak bir UI öğesinin üstündeyse
                // imleci kilitlemeyelim; yoksa UI tıklama artık çalışmaz.
                if (ms.leftButton.wasPressedThisFrame
                    && Cursor.lockState != CursorLockMode.Locked
                    && !UstuUI())
                {
                    if (!Ayarlar.I || !Ayarlar.I.Acik)
                        ImlecAyarla(true);
                }

                // Mouse movement counts as look only while the cursor is locked or the right
                // button is held.
                if (Cursor.lockState == CursorLockMode.Locked || ms.rightButton.isPressed)
                    b += ms.delta.ReadValue() * 0.12f;
            }

            // ---------- 4. Mobil katman ----------
            if (MobilKip)
            {
                h += mobilHareket;
                b += mobilBakis;
                // mobilHareket is treated as a held value and kept, while mobilBakis is a
                // per-frame delta and is reset.
                mobilBakis = Vector2.zero; // her frame tüketilir

                z |= mobilZipla;
                k |= mobilKay;
                d |= mobilDepar;
                mobilZipla = mobilKay = false;
            }

            // ---------- 5. Zorlanan girdi ----------
            if (zorlaHareket.HasValue)
            {
                // Replaces all movement gathered so far, but look input from the earlier sources
                // still passes through.
                h = zorlaHareket.Value;
                z |= zorlaZipla;
                k |= zorlaKay;
                d |= zorlaDepar;
                zorlaZipla = zorlaKay = false;
            }

            // ---------- Normalize ----------
            h = Vector2.ClampMagnitude(h, 1f);
            if (TersKontrol) h = -h;

            // Mobile and forced one-shot flags were already cleared above, so a press made during
            // the lock is dropped, not delayed.
            if (GirdiKilitli || (Ayarlar.I != null && Ayarlar.I.Acik))
            {
                h = Vector2.zero;
                b = Vector2.zero;
                d = z = k = false;
            }

            Hareket = h;
            // Sensitivity multiplies the combined look, so the mouse, stick and mobile
            // contributions are all scaled by the same factor.
            Bakis = b * GameSettings.Aktif.kameraHassasiyeti;
            ZiplaBasildi = z;
            KayBasildi = k;
            Depar = d;
        }

        public static void ImlecAyarla(bool kilit)
        {
            Cursor.lockState = kilit ? CursorLockMode.Locked : CursorLockMode.None;
            Cursor.visible = !kilit;
        }

        static bool UstuUI()
        {
            var es = UnityEngine.EventSystems.EventSystem.current;
            // True when the EventSystem reports the pointer over a UI object; false when there is
            // no EventSystem.
            return es != null && es.IsPointerOverGameObject();
        }
    }
}
