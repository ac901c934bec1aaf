/*
 * Shows and edits the firmware lighting effect of the current device. A combo box lists the
 * device's supported effects by localized name, and for the chosen effect the control shows color
 * pickers, a random-color check box, a duration slider or a direction toggle. OnLoad reads saved
 * per-effect values from QuickEffectUserValues.xml, fills the list, then reads the device's
 * current effect and selects it, which runs the selection handler. That handler rebuilds or reuses
 * one shared effect object and writes it through the lighting client only when the choice differs
 * from the last confirmed effect. The control handlers edit that same object and write it at once,
 * except while the selection handler sets the controls itself, which the callfromSelectionChange
 * flag marks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using Contract.Common;
using Contract.BasicLightingEffectsLib;
using Ixtelin.Synapse3.Common;
using Ixtelin.Synapse3.Logging;
using Ixtelin.Synapse3.CustomColorControl;

namespace Ixtelin.Synapse3.BTEffects
{
    /// <summary>
    /// Interaction logic for Effects.xaml
    /// </summary>
    public partial class Effects : UserControl
    {
        /// <summary>
        /// Current device as reported by application settings; its Handle is used to read the
        /// stored effect and its Product_ID to choose the wave toggle style.
        /// </summary>
        private DeviceInfo objDevice;
        private DeviceEventsClient dec;
        /// <summary>
        /// Client used for every firmware read and write; Unload disposes it and sets it to null,
        /// and Effects_Loaded or AssignEffects creates a new one when it is missing.
        /// </summary>
        private LightingEffectsClient effectsClient;
        /// <summary>
        /// Device record copied field by field from objDevice in SetAndLoadDevice and attached to
        /// each effect before it is written.
        /// </summary>
        private Device deviceinfo;
        private Contract.Common.Profile _getSetProfile;
        /// <summary>
        /// Localized display name of the effect last read from or written to the device, compared
        /// with the combo box text to decide whether stored values are reused and whether a write
        /// is needed. It starts as the raw key "spectrum" until SetEffect or a write replaces it.
        /// </summary>
        private String selectedEffectType = "spectrum";
        /// <summary>
        /// Holds "leftright", "updown", "clockanticlock" or is empty; the selection handler empties
        /// it, SetWaveDirectionToggle fills it, and it picks which pair of direction words the wave
        /// toggle writes.
        /// </summary>
        private String direction_type =  string.Empty;
        private DeviceInstance _deviceInstance;
        /// <summary>
        /// Saved per-effect colors, durations and flags read from the XML file in OnLoad; handlers
        /// update them in memory as the user edits, and new effects are built from them.
        /// </summary>
        private QuickEffectDefaults defaults;
        /// <summary>
        /// The single effect object every handler edits and writes; the selection handler replaces
        /// it whenever a new effect of another kind is built.
        /// </summary>
        private FWBasicLightingEffect effect;
        /// <summary>
        /// Direction toggle styles loaded by SetWaveDirectionToggle and read again by the Wave
        /// branch of the selection handler, which runs after it.
        /// </summary>
        private ResourceDictionary res;
        /// <summary>
        /// True while the selection handler is setting controls itself, so the check box, color,
        /// slider and toggle handlers still update the effect but skip their own firmware writes;
        /// the selection handler then writes at most once.
        /// </summary>
        private bool callfromSelectionChange;
        /// <summary>
        /// Profile attached to each effect before it is written; AssignEffects does nothing while
        /// it is null, so OnLoad must run before a device effect can be selected.
        /// </summary>
        public Profile GetSetProfile
        {
            get { return _getSetProfile; }
            set { _getSetProfile = value; }
        }

        /// <summary>
        /// Sets itself as DataContext, which AssignEffects and the selection handler check for null
        /// before doing any work.
        /// </summary>
        public Effects()
        {
            InitializeComponent();

            this.DataContext = this;
            this.dec = DeviceEventsClient.getInstance();
            this.effectsClient = new LightingEffectsClient();
            this.deviceinfo = new Device();
            // Loading is split in two: Loaded only restores the client and subscribes to language
            // changes, while the reading of settings and device state happens in OnLoad.
            this.Loaded += Effects_Loaded;
            this.Unloaded += Effects_Unloaded;
        }

        private async void Effects_Loaded(object sender, RoutedEventArgs e)
        {           
            // Unload disposes and nulls the client when the control leaves the visual tree, so a
            // control shown again needs a new one here.
            if (this.effectsClient == null)
            {
                this.effectsClient = new LightingEffectsClient();
            }                    

            // Removing before adding keeps a control loaded more than once from holding two
            // subscriptions, which would run OnLoad twice for each language change.
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;
            UtilityFunctions.LanguageChange += UtilityFunctions_LanguageChanged;
        }


        private void Effects_Unloaded(object sender, RoutedEventArgs e)
        {
            Unload();
        }

        /// <summary>
        /// Order matters: defaults must be read before any selection runs, since new effects are
        /// built from them, and the list must be filled before SetAndLoadDevice selects the
        /// device's effect by its position in the list.
        /// </summary>
        public async Task OnLoad()
        {
            this.objDevice = ApplicationSetting.GetApplicationSettingInstance().CurrentDevice;
            defaults = new QuickEffectDefaults();
            XmlSerializer xmlSerializer = new XmlSerializer(defaults.GetType());
            // Each call, including each language change, reads the file again and replaces any
            // values the handlers changed in memory.
            using (XmlReader xmlReader = XmlReader.Create(UtilityFunctions.GetUISettingsPath() + @"\QuickEffectUserValues.xml"))
            {
                defaults = (QuickEffectDefaults)xmlSerializer.Deserialize(xmlReader);
            }
            // Profile taken from the active profile at load time; AssignEffects and every later
            // write attach this one.
            this.GetSetProfile = ApplicationSetting._instance.ActiveProfile;
            // Supported effects for the list and the fallback wave direction both come from this
            // instance.
            _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));

            await LoadEffects();
            await SetAndLoadDevice(ApplicationSetting.GetApplicationSettingInstance().CurrentDevice);
        }


        private async Task LoadEffects()
        {
            // Runs on the UI thread because it sets the combo box's ItemsSource.
            await this.Dispatcher.BeginInvoke((Action)(() =>
            {
                List<String> effectslist = new List<string>();
                // Raw effect keys from the device instance become display names through
                // application resources: "spectrum" is looked up under "Spectrum", every other key
                // under its UppercaseFirst form. TryFindResource returns null for a missing key,
                // so such a key would add a null item.
                _deviceInstance.SupportedEffects.ForEach(p => {
                    if (p == "spectrum")
                    effectslist.Add((String)Application.Current.TryFindResource("Spectrum"));
                    else
                        effectslist.Add((String)Application.Current.TryFindResource(UtilityFunctions.UppercaseFirst(p)));
                });
                // Sorted by display name, so the order can change with the language; SetEffect
                // therefore finds items by their text, not by a fixed position.
                effectslist.Sort();
                ddlEffetcs.ItemsSource = effectslist;
            }));       
        }
        /// <summary>
        /// Copies the device description into deviceinfo, then reads and selects the device's
        /// current effect; any exception is logged with the device name and not rethrown.
        /// </summary>
        public async Task SetAndLoadDevice(DeviceInfo objDevice)
        {
            try
            {
                this.objDevice = objDevice;
                this.deviceinfo.Edition_ID = objDevice.Edition_ID;
                this.deviceinfo.Firmware_Version = objDevice.Firmware_Version;
                this.deviceinfo.Handle = objDevice.Handle;
                this.deviceinfo.Layout = objDevice.Layout;
                this.deviceinfo.Name = objDevice.Name;
                this.deviceinfo.Product_ID = objDevice.Product_ID;
                this.deviceinfo.Serial_Number = objDevice.Serial_Number;
                this.deviceinfo.SKU_ID = objDevice.SKU_ID;
                this.deviceinfo.Type = objDevice.Type;
                this.deviceinfo.Vendor_ID = objDevice.Vendor_ID;
                await AssignEffects();
            }
            catch (Exception ex)
            {
                RzLogger.WriteLogs("Device Name: " + objDevice.Name + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
            }
        }

        /// <summary>
        /// Reads the effect stored in firmware for the device handle and selects it in the list.
        /// Nothing happens until GetSetProfile is set.
        /// </summary>
        private async Task AssignEffects()
        {
            await this.Dispatcher.BeginInvoke((Action)(async () =>
            {
                try
                {
                    if (this.DataContext != null && this.GetSetProfile != null)
                    {
                        if (effectsClient == null)
                        {
                            this.effectsClient = new LightingEffectsClient();
                        }
                        effect = effectsClient.GetFWBasicLighting(objDevice.Handle);
                        if (effect != null)
                        {
                            // Profile and device are attached here so that later handlers can
                            // write this object back as it is.
                            effect.Profile = GetSetProfile;
                            effect.Device = deviceinfo;
                        }
                        // Only a non-empty effect key leads to a selection; with no effect or an
                        // empty key the list keeps whatever it showed.
                        if (effect != null && effect.BasicEffect != null && !String.IsNullOrEmpty(effect.BasicEffect.Effect))
                        {
                            SetEffect(effect.BasicEffect.Effect);                         
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Message, stack trace and inner exception are logged as three separate
                    // entries, each prefixed with the current device name.
                    RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
                    RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception Stack trace: " + Environment.NewLine + ex.StackTrace.ToString());
                    RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception Inner Exception: " + Environment.NewLine + ex.InnerException);
                }
            }));
        }

        /// <summary>
        /// Turns a raw effect key into its display name, stores it as selectedEffectType and
        /// selects the matching item. Example: the device reports "ripple", the localized Ripple
        /// text is at index 3 while index 1 is selected, so setting SelectedIndex to 3 raises the
        /// selection handler, which finds the same name in selectedEffectType and shows the
        /// device's stored color without writing.
        /// </summary>
        private void SetEffect(string effect)
        {
            selectedEffectType = effect == "spectrum" ? UtilityFunctions.GetLocalizedValue(EffectType.Spectrum) : (string)(Application.Current.TryFindResource(UtilityFunctions.UppercaseFirst(effect)));
            int index = effect == "spectrum" ? ddlEffetcs.Items.IndexOf(UtilityFunctions.GetLocalizedValue(EffectType.Spectrum)) : ddlEffetcs.Items.IndexOf(selectedEffectType);
            // A key that has no item falls back to the Spectrum item; selectedEffectType keeps the
            // unmatched name, so the handler sees a difference and writes Spectrum to the device.
            if (index == -1)
            {
                ddlEffetcs.SelectedItem = UtilityFunctions.GetLocalizedValue(EffectType.Spectrum);
            }
            else if (index == ddlEffetcs.SelectedIndex)
            {
                // WPF raises no SelectionChanged when the index stays the same, so the handler is
                // called directly with null event args, which it allows for.
                ddlEffetcs_SelectionChanged(ddlEffetcs, null);
            }
            else
            {
                ddlEffetcs.SelectedIndex = index;
            }      
        }

        /// <summary>
        /// Shows the help tooltip to the right of the help button while the pointer is over it;
        /// leaving the button closes it.
        /// </summary>
        private void helpBtn_MouseEnter(object sender, MouseEventArgs e)
        {
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = this.helpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }

        private void helpBtn_MouseLeave(object sender, MouseEventArgs e)
        {
            HelpBtnTooltip.IsOpen = false;
        }

        /// <summary>
        /// A mouse-up on the help button opens the tooltip with the same placement as on mouse
        /// enter.
        /// </summary>
        private void helpBtn_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HelpBtnTooltip.IsOpen = true;
            HelpBtnTooltip.PlacementTarget = this.helpBtn;
            HelpBtnTooltip.Placement = System.Windows.Controls.Primitives.PlacementMode.Right;
        }
        /// <summary>
        /// Hides every optional panel and the no-mouse message and turns off the transparent choice
        /// on both pickers, so each effect branch switches on only what it needs.
        /// </summary>
        private void ShowDefaultPanel()
        {
            FirstColorStack.Visibility = Visibility.Collapsed;
            SecondColorStack.Visibility = Visibility.Collapsed;
            DisplayCheckBox.Visibility = Visibility.Collapsed;
            SliderStack.Visibility = Visibility.Collapsed;
            WavesStack.Visibility = Visibility.Collapsed;
            ColorPicker1.ShowTransparent = false;
            ColorPicker2.ShowTransparent = false;
            MessageForMousePadWhenNoMouseDetected.Visibility= Visibility.Collapsed;
            WheelStack.Visibility= Visibility.Collapsed;
        }
        /// <summary>
        /// Handles every change of the chosen effect, whether from the user or from SetEffect: it
        /// resets the panels, shows and fills the controls for the chosen effect, reuses or
        /// rebuilds the shared effect, and writes it when the effect changed. Exceptions are logged
        /// and not rethrown; the event is marked handled only when event args were passed.
        /// </summary>
        private async void ddlEffetcs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Nothing happens while no item is selected.
            if (((ComboBox)sender).SelectedValue != null)
            {
                try
                {
                    // Set before any control is touched, since the branches below change check
                    // boxes, pickers, sliders and toggles whose handlers would otherwise write
                    // each intermediate value.
                    callfromSelectionChange = true;
                    ShowDefaultPanel();
                    if (this.DataContext != null)
                    {
                        // Branches compare the display text with each localized effect name, so
                        // selection works in any language but depends on those names being
                        // distinct.
                        String selectedVal = ((ComboBox)sender).SelectedValue.ToString();
                        direction_type = string.Empty;
                        // The device instance is fetched again on every selection from the current
                        // objDevice.
                        _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
                        if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Breathing))
                        {
                            FirstColorStack.Visibility = Visibility.Visible;
                            SecondColorStack.Visibility = Visibility.Visible;
                            DisplayCheckBox.Visibility = Visibility.Visible;
                            ColorPicker1.ShowTransparent = true;
                            ColorPicker2.ShowTransparent = true;
                            // Reuse rule shared by the branches: stored colors are shown only when
                            // the chosen effect is the one last confirmed on the device. Otherwise
                            // a new effect of this kind is built from the saved values, which the
                            // handlers keep current as the user edits.
                            if (effect != null && effect.BasicEffect != null && selectedEffectType == selectedVal)
                            {
                                // Breathing uses two colors, so Colors must hold at least two
                                // entries here.
                                ColorPicker1.Color = RzColorToColor(effect.BasicEffect.Colors[0]);
                                ColorPicker2.Color = RzColorToColor(effect.BasicEffect.Colors[1]);
                                DisplayCheckBox.IsChecked = effect.BasicEffect.RandomColor;
                            }
                            else
                            {
                                // The new effect is created before the pickers and check box are
                                // set, so any handler those setters trigger edits this object and
                                // not the previous one. The explicit copies below then set the
                                // colors from the pickers.
                                effect = new FWBasicLightingEffect();
                                effect.BasicEffect = new BasicLightingEffect();
                                effect.BasicEffect.Effect = EffectType.Breathing.ToString().ToLower(CultureInfo.InvariantCulture);
                                effect.BasicEffect.Colors.Clear();
                                effect.BasicEffect.Colors.Add(new RzColor());
                                effect.BasicEffect.Colors.Add(new RzColor());
                                ColorPicker1.Color = defaults.Breathing_Color1;
                                ColorPicker2.Color = defaults.Breathing_Color2;
                                effect.BasicEffect.Colors[0] = ColorToRzColor(ColorPicker1.Color);
                                effect.BasicEffect.Colors[1] = ColorToRzColor(ColorPicker2.Color);
                                DisplayCheckBox.IsChecked = defaults.Breathing_IsRandom;
                                effect.BasicEffect.RandomColor = DisplayCheckBox.IsChecked.Value;
                            }
                            // When random color is on the fixed colors are not used, so both
                            // pickers are disabled; Convert.ToBoolean treats a null IsChecked as
                            // false.
                            if (Convert.ToBoolean(DisplayCheckBox.IsChecked))
                            {
                                ColorPicker1.IsEnabled = false;
                                ColorPicker2.IsEnabled = false;
                            }
                            else
                            {
                                ColorPicker1.IsEnabled = true;
                                ColorPicker2.IsEnabled = true;
                            }
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Static))
                        {
                            // Static and Ripple each use a single color, so only the first
                            // picker's panel is shown.
                            ColorPicker1.IsEnabled = true;
                            ColorPicker2.IsEnabled = true;
                            FirstColorStack.Visibility = Visibility.Visible;
                            if (effect != null && effect.BasicEffect != null && selectedEffectType == selectedVal)
                            {
                                ColorPicker1.Color = RzColorToColor(effect.BasicEffect.Colors[0]);
                            }
                            else
                            {
                                effect = new FWBasicLightingEffect();
                                effect.BasicEffect = new BasicLightingEffect();
                                effect.BasicEffect.Effect = EffectType.Static.ToString().ToLower(CultureInfo.InvariantCulture);
                                effect.BasicEffect.Colors.Clear();
                                effect.BasicEffect.Colors.Add(new RzColor());
                                ColorPicker1.Color = defaults.Static_Color;
                                effect.BasicEffect.Colors[0] = ColorToRzColor(ColorPicker1.Color);
                            }
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Ripple))
                        {
                            ColorPicker1.IsEnabled = true;
                            ColorPicker2.IsEnabled = true;
                            FirstColorStack.Visibility = Visibility.Visible;
                            if (effect != null && effect.BasicEffect != null && selectedEffectType == selectedVal)
                            {
                                ColorPicker1.Color = RzColorToColor(effect.BasicEffect.Colors[0]);
                            }
                            else
                            {
                                effect = new FWBasicLightingEffect();
                                effect.BasicEffect = new BasicLightingEffect();
                                effect.BasicEffect.Effect = EffectType.Ripple.ToString().ToLower(CultureInfo.InvariantCulture);
                                effect.BasicEffect.Colors.Clear();
                                effect.BasicEffect.Colors.Add(new RzColor());
                                ColorPicker1.Color = defaults.Ripple_Color;
                                effect.BasicEffect.Colors[0] = ColorToRzColor(ColorPicker1.Color);                                
                            }
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.None))
                        {
                            // None and Spectrum carry no colors; only the effect key is set.
                            effect = new FWBasicLightingEffect();
                            effect.BasicEffect = new BasicLightingEffect();
                            effect.BasicEffect.Effect = EffectType.None.ToString().ToLower(CultureInfo.InvariantCulture);
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Spectrum))
                        {
                            ColorPicker1.IsEnabled = true;
                            ColorPicker2.IsEnabled = true;
                            effect = new FWBasicLightingEffect();
                            effect.BasicEffect = new BasicLightingEffect();
                            // Spectrum's key is the literal "spectrum", the same key the device
                            // reports and SetEffect maps to the Spectrum item.
                            effect.BasicEffect.Effect = "spectrum";
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Reactive))
                        {
                            var deviceType = ApplicationSetting._instance.CurrentDevice.Type;
                            var isPowerSwitchOn = false;
                            // Only the first plugged device with Type 11u is checked; its power
                            // switch State is read as a boolean, and a missing device or switch
                            // leaves isPowerSwitchOn false.
                            var mouse = ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.FirstOrDefault(x => x.Type == 11u);
                            if (mouse != null) {
                                var powerSwitch = new PowerSwitchClient().GetByDeviceHandle(mouse.Handle);
                                if (powerSwitch != null) { isPowerSwitchOn = Convert.ToBoolean(powerSwitch.State); }
                            }
                            // MessageForMousePadWhenNoMouseDetected replaces the color and slider
                            // panels only when all three hold: the current device's Type equals
                            // ProductMouse, no plugged device has Type 1u, and isPowerSwitchOn is
                            // false. Example: a ProductMouse device with no Type 1u device plugged
                            // and a switch State of 0 shows the message; the same setup with State
                            // 1 shows the controls.
                            if (!((deviceType != Convert.ToUInt16(ProductType.ProductMouse) || (deviceType == Convert.ToUInt16(ProductType.ProductMouse) && ApplicationSetting.GetApplicationSettingInstance().PlugedDevices.Any(x => x.Type == 1u))) | isPowerSwitchOn)) {
                                MessageForMousePadWhenNoMouseDetected.Visibility = Visibility.Visible;
                            }
                            else
                            {
                                ColorPicker1.IsEnabled = true;
                                ColorPicker2.IsEnabled = true;
                                FirstColorStack.Visibility = Visibility.Visible;
                                SliderStack.Visibility = Visibility.Visible;
                            }
                            // ProductMousepad, HeadsetStand and ChromaPadLite devices always get
                            // the controls, and the message is hidden again even if the check
                            // above showed it.
                            if(deviceType == Convert.ToUInt16(ProductType.ProductMousepad) || 
                                deviceType== Convert.ToUInt16(ProductType.HeadsetStand) ||
                                deviceType== Convert.ToUInt16(ProductType.ChromaPadLite))
                            {
                                MessageForMousePadWhenNoMouseDetected.Visibility = Visibility.Collapsed;
                                ColorPicker1.IsEnabled = true;
                                ColorPicker2.IsEnabled = true;
                                FirstColorStack.Visibility = Visibility.Visible;
                                SliderStack.Visibility = Visibility.Visible;
                            }
                            if (effect != null && effect.BasicEffect != null && selectedEffectType == selectedVal)
                            {
                                ColorPicker1.Color = RzColorToColor(effect.BasicEffect.Colors[0]);
                                // A stored duration other than short, medium or long leaves the
                                // slider where it was.
                                AssignValueDuration(effect.BasicEffect.Duration,DurationSlider);
                            }
                            else
                            {
                                effect = new FWBasicLightingEffect();
                                effect.BasicEffect = new BasicLightingEffect();
                                effect.BasicEffect.Effect = EffectType.Reactive.ToString().ToLower(CultureInfo.InvariantCulture);
                                effect.BasicEffect.Colors.Clear();
                                effect.BasicEffect.Colors.Add(new RzColor());
                                ColorPicker1.Color = defaults.Reactive_Color;
                                effect.BasicEffect.Colors[0] = ColorToRzColor(ColorPicker1.Color);
                                // Setting the slider may run DurationSlider_ValueChanged, which
                                // maps the value as well; the explicit call still sets Duration
                                // when the value did not change and no event fired.
                                DurationSlider.Value = defaults.Reactive_Duration;
                                AssignDuration(DurationSlider.Value.ToString());
                            }
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Starlight))
                        {
                            // Starlight shows both pickers, the random check box and the duration
                            // slider; the check at the end of the branch sets the pickers' enabled
                            // state from the box in either case.
                            ColorPicker1.ShowTransparent = true;
                            ColorPicker2.ShowTransparent = true;
                            FirstColorStack.Visibility = Visibility.Visible;
                            SecondColorStack.Visibility = Visibility.Visible;
                            DisplayCheckBox.Visibility = Visibility.Visible;
                            SliderStack.Visibility = Visibility.Visible;
                            if (effect != null && effect.BasicEffect != null && selectedEffectType == selectedVal)
                            {
                                ColorPicker1.Color = RzColorToColor(effect.BasicEffect.Colors[0]);
                                ColorPicker2.Color = RzColorToColor(effect.BasicEffect.Colors[1]);
                                DisplayCheckBox.IsChecked = effect.BasicEffect.RandomColor;
                                if (effect.BasicEffect.RandomColor)
                                {
                                    ColorPicker1.IsEnabled = false;
                                    ColorPicker2.IsEnabled = false;
                                }
                                AssignValueDuration(effect.BasicEffect.Duration, DurationSlider);
                            }
                            else
                            {
                                effect = new FWBasicLightingEffect();
                                effect.BasicEffect = new BasicLightingEffect();
                                effect.BasicEffect.Effect = EffectType.Starlight.ToString().ToLower(CultureInfo.InvariantCulture);
                                effect.BasicEffect.Colors.Clear();
                                effect.BasicEffect.Colors.Add(new RzColor());
                                effect.BasicEffect.Colors.Add(new RzColor());
                                ColorPicker1.Color = defaults.Starlight_Color1;
                                ColorPicker2.Color = defaults.Starlight_Color2;
                                effect.BasicEffect.Colors[0] = ColorToRzColor(ColorPicker1.Color);
                                effect.BasicEffect.Colors[1] = ColorToRzColor(ColorPicker2.Color);
                                DurationSlider.Value = defaults.Starlight_Duration;
                                AssignDuration(DurationSlider.Value.ToString());
                                DisplayCheckBox.IsChecked = defaults.Starlight_IsRandom;
                                effect.BasicEffect.RandomColor = DisplayCheckBox.IsChecked.Value;
                            }
                            if (Convert.ToBoolean(DisplayCheckBox.IsChecked))
                            {
                                ColorPicker1.IsEnabled = false;
                                ColorPicker2.IsEnabled = false;
                            }
                            else
                            {
                                ColorPicker1.IsEnabled = true;
                                ColorPicker2.IsEnabled = true;
                            }
                        }
                        else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Wave))
                        {
                            ColorPicker1.IsEnabled = true;
                            ColorPicker2.IsEnabled = true;
                            // Must run before the branches below, since it sets direction_type and
                            // res, and the new-effect path reads both.
                            SetWaveDirectionToggle();
                            if (effect != null && effect.BasicEffect != null && selectedEffectType == selectedVal)
                            {

                                // A null or unknown stored direction maps the toggle to checked;
                                // the checked state means right, down or clock, matching
                                // WaveToggle_Click.
                                if (effect.BasicEffect.Direction == null ||
                                    effect.BasicEffect.Direction.ToLower(CultureInfo.InvariantCulture) == "right" ||
                                    effect.BasicEffect.Direction.ToLower(CultureInfo.InvariantCulture) == "down" || effect.BasicEffect.Direction.ToLower(CultureInfo.InvariantCulture) == "clock")
                                {
                                    WaveToggle.IsChecked = true;
                                }
                                else
                                {
                                    WaveToggle.IsChecked = false;
                                }
                            }
                            else
                            {
                                effect = new FWBasicLightingEffect();
                                effect.BasicEffect = new BasicLightingEffect();
                                effect.BasicEffect.Effect = EffectType.Wave.ToString().ToLower(CultureInfo.InvariantCulture);
                                WaveToggle.IsChecked = defaults.Wave_check;
                                // Direction follows the saved Wave_check and the direction_type
                                // chosen above; when direction_type is still empty, Direction is
                                // left unset.
                                if (direction_type == "leftright")
                                {
                                    effect.BasicEffect.Direction = WaveToggle.IsChecked.Value ? "right" : "left";
                                }
                                else if (direction_type == "updown")
                                {
                                    effect.BasicEffect.Direction = WaveToggle.IsChecked.Value ? "down" : "up";
                                }
                                else if (direction_type == "clockanticlock")
                                {
                                    WaveToggle.Style = res[@"RzDirectionToggleButton.Circular"] as Style;
                                    WavesStack.Visibility = Visibility.Visible;
                                    direction_type = "clockanticlock";
                                    effect.BasicEffect.Direction = WaveToggle.IsChecked.Value ? "clock" : "anticlock";
                                }                               
                            }              
                        }
                        // Writes only when the choice differs from the last confirmed effect, so
                        // selecting the device's own effect at load sends nothing. After the
                        // write, selectedEffectType holds the display name of the key just
                        // written, so later selections of the same item reuse its values.
                        if (selectedEffectType != null && selectedEffectType != selectedVal)
                        {                           
                            // Device and profile are attached to every effect that is written,
                            // including the new ones built above.
                            effect.Device = deviceinfo;
                            effect.Profile = GetSetProfile;
                            await effectsClient.SetFWBasicLightingEffectAsync(effect);
                            // Spectrum uses GetLocalizedValue, and other keys use the same
                            // resource lookup as LoadEffects, so the stored name matches the list
                            // text.
                            selectedEffectType = effect.BasicEffect.Effect == "spectrum" ? UtilityFunctions.GetLocalizedValue(EffectType.Spectrum) : (string)(Application.Current.TryFindResource(UtilityFunctions.UppercaseFirst(effect.BasicEffect.Effect)));
                        }
                        // Also reset in the catch below, so a failed selection does not leave
                        // the control handlers skipping their firmware writes.
                        callfromSelectionChange = false;
                    }
                    else
                    {
                        return;
                    }
                }
                catch (Exception ex)
                {
                    callfromSelectionChange = false;
                    RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Exception: " + Environment.NewLine + ex.ToString());
                }
                if (e != null)
                    e.Handled = true;
            }
        }

        /// <summary>
        /// Chooses the direction toggle style and direction_type. The Product_ID lists are checked
        /// first, and the device instance's WaveDirection decides only when none of them matched.
        /// If neither gives a direction, the panel stays hidden from ShowDefaultPanel and
        /// direction_type stays empty.
        /// </summary>
        private void SetWaveDirectionToggle()
        {
            if (objDevice != null)
            {
                _deviceInstance = DeviceHelper.GetDeviceInstance(UtilityFunctions.ConvertDevice(objDevice));
                // The style dictionary is loaded from the shared resources assembly each time this
                // runs, and only when objDevice is set.
                res = (ResourceDictionary)Application.LoadComponent(new System.Uri("/Ixtelin.Synapse3.CommonResources;component/Resources/ResourceStyles/Styles/RzSynapseDirectionToggle.xaml", System.UriKind.RelativeOrAbsolute));
                // Fixed Product_ID lists take priority over the device instance's WaveDirection.
                if (objDevice.Product_ID == 68 ||
                    objDevice.Product_ID == 70 ||
                    objDevice.Product_ID == 96 ||
                    objDevice.Product_ID == 90 ||
                    objDevice.Product_ID == 89 ||
                    objDevice.Product_ID == 100)
                {
                    WaveToggle.Style = res[@"RzDirectionToggleButton.UpDown"] as Style;
                    WavesStack.Visibility = Visibility.Visible;
                    direction_type = "updown";
                }
                else if (objDevice.Product_ID == 515 ||
                    objDevice.Product_ID == 534 ||
                    objDevice.Product_ID == 545 ||
                    objDevice.Product_ID == 3844)
                {
                    WaveToggle.Style = res[@"RzDirectionToggleButton.LeftRight"] as Style;
                    WavesStack.Visibility = Visibility.Visible;
                    direction_type = "leftright";
                }
                else if (objDevice.Product_ID == 76)
                {
                    WaveToggle.Style = res[@"RzDirectionToggleButton.Circular"] as Style;
                    WavesStack.Visibility = Visibility.Visible;
                    direction_type = "clockanticlock";
                }
                if (_deviceInstance != null)
                {
                    if (string.IsNullOrEmpty(direction_type))
                    {
                        switch (_deviceInstance.WaveDirection)
                        {
                            case WaveDirection.LeftRight:
                                WaveToggle.Style = res[@"RzDirectionToggleButton.LeftRight"] as Style;
                                WavesStack.Visibility = Visibility.Visible;
                                direction_type = "leftright";
                                break;
                            case WaveDirection.UpDown:
                                WaveToggle.Style = res[@"RzDirectionToggleButton.UpDown"] as Style;
                                WavesStack.Visibility = Visibility.Visible;
                                direction_type = "updown";
                                break;
                            case WaveDirection.Circular:
                                WaveToggle.Style = res[@"RzDirectionToggleButton.Circular"] as Style;
                                WavesStack.Visibility = Visibility.Visible;
                                direction_type = "clockanticlock";
                                break;
                            default:
                                break;
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Maps slider positions to duration words: "1" becomes short, "2" medium and "3" long. The
        /// input comes from double.ToString, so a slider value of 2.0 gives "2"; any other text,
        /// such as "2.5" or "0", leaves Duration unchanged. It writes into effect, so effect and
        /// its BasicEffect must exist.
        /// </summary>
        private void AssignDuration(string value)
        {
            switch (value)
            {
                case "1":
                    effect.BasicEffect.Duration = "short";
                    break;
                case "2":
                    effect.BasicEffect.Duration = "medium";
                    break;
                case "3":
                    effect.BasicEffect.Duration = "long";
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Reverse of AssignDuration: short, medium and long become slider values 1, 2 and 3; any
        /// other text leaves the slider unchanged.
        /// </summary>
        private void AssignValueDuration(string value,Slider slider)
        {
            switch (value)
            {
                case "short":
                    slider.Value = 1;
                    break;
                case "medium":
                    slider.Value = 2;
                    break;
                case "long":
                    slider.Value = 3;
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Maps a display name back to a lowercase effect key by comparing it with each localized
        /// name; any name that does not match, None included, gives "static".
        /// </summary>
        private String GetBasicEffect(String selectedVal)
        {
            String effect = EffectType.Static.ToString().ToLower();
            if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Breathing))
            {
                effect = EffectType.Breathing.ToString().ToLower();
            }
            else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Spectrum))
            {
                effect = EffectType.Spectrum.ToString().ToLower();
            }
            else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Wave))
            {
                effect = EffectType.Wave.ToString().ToLower();

            }
            else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Reactive))
            {
                effect = EffectType.Reactive.ToString().ToLower();
            }
            else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Ripple))
            {
                effect = EffectType.Ripple.ToString().ToLower();

            }
            else if (selectedVal == UtilityFunctions.GetLocalizedValue(EffectType.Starlight))
            {
                effect = EffectType.Starlight.ToString().ToLower();

            }
            return effect;
        }

        /// <summary>
        /// Runs OnLoad again, so the list is rebuilt with names in the new language and the
        /// device's effect is selected again by its new display name; saved values are also read
        /// again from the file.
        /// </summary>
        public async void UtilityFunctions_LanguageChanged()
        {           
            await this.OnLoad();
        }

        /// <summary>
        /// A blank RzColor becomes Transparent; otherwise the channels are copied and alpha is
        /// forced to 255, so every result is either opaque or Transparent.
        /// </summary>
        private Color RzColorToColor(RzColor rzClr)
        {
            Color clr = new Color();
            if (!rzClr.IsBlank)
            {
                clr.R = rzClr.Red;
                clr.B = rzClr.Blue;
                clr.G = rzClr.Green;
                clr.A = 255;
            }
            else
            {
                clr = Colors.Transparent;
            }

            return clr;
        }

        /// <summary>
        /// Only a color equal to Colors.Transparent becomes a blank RzColor; any other color keeps
        /// red, green and blue and loses alpha. Example: half-transparent red #80FF0000 becomes red
        /// 255, green 0, blue 0 and converts back as opaque red, and #00000000 does not equal
        /// Transparent (#00FFFFFF), so it is sent as black.
        /// </summary>
        private RzColor ColorToRzColor(Color clr)
        {
            RzColor rzClr = new RzColor();
            if (clr != Colors.Transparent)
            {
                rzClr.Red = clr.R;
                rzClr.Blue = clr.B;
                rzClr.Green = clr.G;
            }
            else
            {
                rzClr.IsBlank = true;
            }
            return rzClr;
        }
      
        /// <summary>
        /// Turns random color on for the current effect and also records it in the saved value for
        /// Breathing or Starlight; other effects only get RandomColor set. The effect is written at
        /// once unless the selection handler is setting the box.
        /// </summary>
        private async void DisplayCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (effect != null && effect.BasicEffect != null)
            {
                ColorPicker1.IsEnabled = false;
                ColorPicker2.IsEnabled = false;
                if (effect.BasicEffect.Effect == EffectType.Breathing.ToString().ToLower())
                {
                    defaults.Breathing_IsRandom = true;
                }
                else if (effect.BasicEffect.Effect == EffectType.Starlight.ToString().ToLower())
                {
                    defaults.Starlight_IsRandom = true;
                }
                effect.BasicEffect.RandomColor = true;
                if (!callfromSelectionChange)
                    await effectsClient.SetFWBasicLightingEffectAsync(effect);
            }
        }
        /// <summary>
        /// Marking the preview event handled keeps the mouse wheel from moving the slider.
        /// </summary>
        private void Slider_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Mirror of DisplayCheckBox_Checked: enables both pickers and turns random color off, both
        /// on the effect and in the saved value for Breathing or Starlight.
        /// </summary>
        private async void DisplayCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            if (effect != null && effect.BasicEffect != null)
            {
                ColorPicker1.IsEnabled = true;
                ColorPicker2.IsEnabled = true;
                if (effect.BasicEffect.Effect == EffectType.Breathing.ToString().ToLower())
                {
                    defaults.Breathing_IsRandom = false;
                }
                else if (effect.BasicEffect.Effect == EffectType.Starlight.ToString().ToLower())
                {
                    defaults.Starlight_IsRandom = false;
                }
                effect.BasicEffect.RandomColor = false;
                if (!callfromSelectionChange)
                    await effectsClient.SetFWBasicLightingEffectAsync(effect);
            }
        }

        /// <summary>
        /// The second color is saved only for Breathing and Starlight; Colors must hold two
        /// entries, which only those two branches build. A transparent choice is stored as a blank
        /// color.
        /// </summary>
        private async void ColorPicker2_ColorChanged(object sender, CustomColorPicker.ColorSelectedEventArgs e)
        {
            if (effect != null && effect.BasicEffect != null)
            {
              
                if (effect.BasicEffect.Effect == EffectType.Breathing.ToString().ToLower())
                {
                    defaults.Breathing_Color2 = e.Color;
                }
                else if (effect.BasicEffect.Effect == EffectType.Starlight.ToString().ToLower())
                {
                    defaults.Starlight_Color2 = e.Color;
                }

                effect.BasicEffect.Colors[1] = ColorToRzColor(e.Color);
                if (e.Color == Colors.Transparent)
                {
                    effect.BasicEffect.Colors[1].IsBlank = true;
                }
                if (!callfromSelectionChange)
                    await effectsClient.SetFWBasicLightingEffectAsync(effect);
            }
        }

        /// <summary>
        /// The first color is stored in the saved value of whichever effect is active and then put
        /// into Colors[0]; Colors must hold at least one entry, which the Static, Breathing,
        /// Ripple, Reactive and Starlight branches provide.
        /// </summary>
        private async void ColorPicker1_ColorChanged(object sender, CustomColorPicker.ColorSelectedEventArgs e)
        {
            if (effect != null && effect.BasicEffect != null)
            {                
                if (effect.BasicEffect.Effect == EffectType.Static.ToString().ToLower())
                {
                    defaults.Static_Color = e.Color;
                }
                else if (effect.BasicEffect.Effect == EffectType.Breathing.ToString().ToLower())
                {
                    defaults.Breathing_Color1 = e.Color;
                }
                else if (effect.BasicEffect.Effect == EffectType.Ripple.ToString().ToLower())
                {
                    defaults.Ripple_Color = e.Color;
                }
                else if (effect.BasicEffect.Effect == EffectType.Reactive.ToString().ToLower())
                {
                    defaults.Reactive_Color = e.Color;
                }
                else if (effect.BasicEffect.Effect == EffectType.Starlight.ToString().ToLower())
                {
                    defaults.Starlight_Color1 = e.Color;
                }
                effect.BasicEffect.Colors[0] = ColorToRzColor(e.Color);
                if (e.Color == Colors.Transparent)
                {
                    effect.BasicEffect.Colors[0].IsBlank = true;
                }
                if (!callfromSelectionChange)
                    await effectsClient.SetFWBasicLightingEffectAsync(effect);
            }

        }

        /// <summary>
        /// The uint cast truncates the slider value, for example 2.0 becomes 2, before it is saved
        /// for Reactive or Starlight; AssignDuration then maps the same value to a duration word,
        /// and the effect is written unless the selection handler is running.
        /// </summary>
        private async void DurationSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (effect != null && effect.BasicEffect != null)
            {                
                if (effect.BasicEffect.Effect == EffectType.Reactive.ToString().ToLower())
                {
                    defaults.Reactive_Duration = (uint)e.NewValue;
                }
                else if (effect.BasicEffect.Effect == EffectType.Starlight.ToString().ToLower())
                {
                    defaults.Starlight_Duration = (uint)e.NewValue;
                }
                AssignDuration(e.NewValue.ToString());
                if (!callfromSelectionChange)
                    await effectsClient.SetFWBasicLightingEffectAsync(effect);
            }
        }

        /// <summary>
        /// The toggle is disabled while the write runs, so further clicks cannot start overlapping
        /// writes; it is enabled again after the write, or in the catch when the write throws.
        /// </summary>
        private async void WaveToggle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (effect != null && effect.BasicEffect != null)
                {
                    WaveToggle.IsEnabled = false;

                    // The checked state means right, down or clock depending on direction_type;
                    // when direction_type is empty, only Wave_check changes and the current
                    // Direction is written again.
                    if (direction_type == "leftright")
                    {
                        effect.BasicEffect.Direction = WaveToggle.IsChecked.Value ? "right" : "left";
                    }
                    else if (direction_type == "updown")
                    {
                        effect.BasicEffect.Direction = WaveToggle.IsChecked.Value ? "down" : "up";
                    }
                    else if (direction_type == "clockanticlock")
                    {
                        effect.BasicEffect.Direction = WaveToggle.IsChecked.Value ? "clock" : "anticlock";
                    }
                    defaults.Wave_check = WaveToggle.IsChecked.Value;
                    if (!callfromSelectionChange)
                        await effectsClient.SetFWBasicLightingEffectAsync(effect);
                    WaveToggle.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

                WaveToggle.IsEnabled = true;
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }
        /// <summary>
        /// WheelToggle maps the other way round from WaveToggle: checked writes "anticlock" and
        /// unchecked writes "clock". It uses the same disable-during-write pattern.
        /// </summary>
        private async void WheelToggle_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (effect != null && effect.BasicEffect != null)
                {
                    WheelToggle.IsEnabled = false;
                    effect.BasicEffect.Direction = WheelToggle.IsChecked.Value ? "anticlock" : "clock";                    
                    defaults.Wheel_Check = WheelToggle.IsChecked.Value;
                    if (!callfromSelectionChange)
                        await effectsClient.SetFWBasicLightingEffectAsync(effect);
                    WheelToggle.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {

                WheelToggle.IsEnabled = true;
                RzLogger.WriteLogs("Device Name: " + ApplicationSetting.GetApplicationSettingInstance().CurrentDevice.Name + Environment.NewLine + "Message: " + Environment.NewLine + ex.Message);
            }
        }
        /// <summary>
        /// Also called from Effects_Unloaded. After it runs, a later Loaded event or AssignEffects
        /// creates a new client, and the removed subscription means the control no longer reloads
        /// when the language changes.
        /// </summary>
        public void Unload()
        {
            if (this.effectsClient != null)
            {
                this.effectsClient.Dispose();
                this.effectsClient = null;
            }
            UtilityFunctions.LanguageChange -= UtilityFunctions_LanguageChanged;
        }       
        
               
    }
}
