/*
 * A ToggleButton with two string dependency properties, LeftText and RightText. Both use the
 * default "F0" unless set.
 */
using System.Windows;
using System.Windows.Controls;

namespace LorneDex.UserControls {
    /// <summary>
    /// Interaction logic for TextSwitchToggleButton.xaml
    /// </summary>
    public partial class TextSwitchToggleButton : System.Windows.Controls.Primitives.ToggleButton {
        /// <summary>
        /// Registering these as dependency properties lets XAML bind, style and animate the text
        /// values.
        /// </summary>
        public static DependencyProperty LeftTextProperty = DependencyProperty.Register(
            "LeftText", typeof (string), typeof (TextSwitchToggleButton), new FrameworkPropertyMetadata("F0"));

        public static DependencyProperty RightTextProperty = DependencyProperty.Register(
            "RightText", typeof (string), typeof (TextSwitchToggleButton), new FrameworkPropertyMetadata("F0"));


        public TextSwitchToggleButton() {
            this.InitializeComponent();
        }

        /// <summary>
        /// The wrappers only call GetValue and SetValue. XAML bindings go straight to the
        /// dependency property and skip these accessors, so extra logic here would not run for
        /// bound values.
        /// </summary>
        public string LeftText {
            get { return (string) GetValue(LeftTextProperty); }
            set { this.SetValue(LeftTextProperty, value); }
        }
        public string RightText {
            get { return (string) GetValue(RightTextProperty); }
            set { this.SetValue(RightTextProperty, value); }
        }
    }
}
