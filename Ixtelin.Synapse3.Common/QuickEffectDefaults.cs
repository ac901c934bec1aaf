/*
 * Holds the user's last colours, random flags and durations for each quick effect as plain
 * settable properties, with no logic of its own.
 */
using System.Windows.Media;

namespace Ixtelin.Synapse3.Common
{
    /// <summary>
    /// The user's last values for each quick effect, read from QuickEffectUserValues.xml.
    /// </summary>
    public class QuickEffectDefaults
    {
        /// <summary>
        /// An unset Color is default(Color), all channels zero, which differs from
        /// Colors.Transparent (#00FFFFFF), so CustomColorPicker shows it as #000000.
        /// </summary>
        public Color Breathing_Color1 { get; set; }
        public Color Breathing_Color2 { get; set; }
        public bool Breathing_IsRandom { get; set; }
        public Color Static_Color { get; set; }
        public Color Ripple_Color { get; set; }
        public Color Reactive_Color { get; set; }
        public uint Reactive_Duration { get; set; }
        public Color Starlight_Color1 { get; set; }
        public Color Starlight_Color2 { get; set; }
        public bool Starlight_IsRandom { get; set; }
        public uint Starlight_Duration { get; set; }
        public bool Wave_check { get; set; }
        public bool Wheel_Check { get; set; }
    }
}
