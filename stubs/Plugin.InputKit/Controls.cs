// Stand-in for Plugin.InputKit, which no registry serves: an entry that validates its own text, a check
// box and a form layout.
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace Plugin.InputKit.Shared.Controls
{
    public enum AnnotationType { None, Email, Phone, Password, LettersOnly }

    public class AdvancedEntry : View
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(AdvancedEntry), null, BindingMode.TwoWay);

        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// InputKit declares these as bindable properties, but here they are plain properties, so
        /// they can take a plain value but not a binding.
        /// </summary>
        public string Title { get; set; }
        public string Placeholder { get; set; }
        public bool IsPassword { get; set; }
        public bool IsRequired { get; set; }
        public int MinLength { get; set; }
        public int MaxLength { get; set; } = int.MaxValue;
        public AnnotationType Annotation { get; set; }
        public string ValidationMessage { get; set; }
        public Color AnnotationColor { get; set; }
        public Color TextColor { get; set; }
        public double TextFontSize { get; set; }
        public double CornerRadius { get; set; }

        /// <summary>
        /// Empty text is valid unless the entry is required; other text must fit the length bounds
        /// and the annotation.
        /// </summary>
        public bool IsValidated
        {
            get
            {
                var text = Text ?? "";
                if (text.Length == 0)
                    return !IsRequired;
                if (text.Length < MinLength || text.Length > MaxLength)
                    return false;
                switch (Annotation)
                {
                    case AnnotationType.Email:
                        return Regex.IsMatch(text, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
                    case AnnotationType.Phone:
                        return Regex.IsMatch(text, @"^\+?[0-9 ]+$");
                    case AnnotationType.Password:
                        return text.Any(char.IsLetter) && text.Any(char.IsDigit);
                    case AnnotationType.LettersOnly:
                        return !text.Any(char.IsDigit);
                    default:
                        return true;
                }
            }
        }
    }

    public class CheckBox : View
    {
        public enum CheckType { Box, Check, Cross, Star, Material }

        public static readonly BindableProperty IsCheckedProperty =
            BindableProperty.Create(nameof(IsChecked), typeof(bool), typeof(CheckBox), false, BindingMode.TwoWay);

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }

        public string Text { get; set; }

        public CheckType Type { get; set; }
    }

    public class FormView : StackLayout
    {
        /// <summary>
        /// The caller sets this flag by hand, whereas InputKit's FormView works it out from its
        /// validatable children.
        /// </summary>
        public bool IsValidated { get; set; }
    }
}
