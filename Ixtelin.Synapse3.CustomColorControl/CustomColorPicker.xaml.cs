using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Ixtelin.Synapse3.CustomColorControl
{
    /// <summary>
    /// Shows a colour as a swatch and as #RRGGBB text; the user sets a colour by typing it, or
    /// "Transparent" when ShowTransparent is true.
    /// </summary>
    public partial class CustomColorPicker : UserControl
    {
        public class ColorSelectedEventArgs : EventArgs
        {
            public ColorSelectedEventArgs(Color color)
            {
                Color = color;
            }

            public Color Color { get; private set; }
        }

        private Color color = Colors.Transparent;

        /// <summary>
        /// Raised when the user sets a colour; not when Color is set from code.
        /// </summary>
        public event EventHandler<ColorSelectedEventArgs> ColorChanged;

        public CustomColorPicker()
        {
            InitializeComponent();
            ShowColor();
        }

        public bool ShowTransparent { get; set; }

        public Color Color
        {
            get { return color; }
            set
            {
                color = value;
                ShowColor();
            }
        }

        private void ShowColor()
        {
            Swatch.Background = new SolidColorBrush(color);
            ColorText.Text = color == Colors.Transparent ? "Transparent" : string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        private void ColorText_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                ApplyEntry();
            }
        }

        private void ColorText_LostFocus(object sender, RoutedEventArgs e)
        {
            ApplyEntry();
        }

        /// <summary>
        /// An entry that can't be read, or Transparent when it isn't offered, leaves the colour as
        /// it was.
        /// </summary>
        private void ApplyEntry()
        {
            string entry = ColorText.Text.Trim().TrimStart('#');
            int rgb;
            Color entered;
            if (ShowTransparent && string.Equals(entry, "Transparent", StringComparison.OrdinalIgnoreCase))
            {
                entered = Colors.Transparent;
            }
            else if (entry.Length == 6 && int.TryParse(entry, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out rgb))
            {
                entered = Color.FromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
            }
            else
            {
                ShowColor();
                return;
            }
            bool changed = entered != color;
            Color = entered;
            if (changed)
            {
                ColorChanged?.Invoke(this, new ColorSelectedEventArgs(entered));
            }
        }
    }
}
