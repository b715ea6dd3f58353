/*
 * Builds one text or number entry field. Create makes a LinearLayout with a dark background
 * drawable holding a single borderless EditText. Layout exposes that container so the caller can
 * place it on screen. Textvalue and the Setvalue overloads read and write the field's text; before
 * Create has run, reads return null and writes are ignored.
 */
using Android.Graphics;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Newtonsoft.Json;

namespace TalreRo.Components
{
    public class Input
    {
        public EditText editText;
        private TextView staticText;
        private LinearLayout layout;

        public string Textvalue
        {
            get
            {
                if (editText != null)
                {
                    return editText.Text;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (editText != null)
                {
                    editText.Text = value;
                }
            }
        }

        /// <summary>
        /// Leaves everything unset, so Create must run before the field shows anything or Textvalue
        /// keeps a value.
        /// </summary>
        public Input() { }

        public Input(MainView mainView, bool isNumber = false, object text = null,
            string hint = "", LinearLayout.LayoutParams parameters = null, string staticText = "")
        {
            Create(mainView, isNumber, text, hint, parameters, staticText);
        }

        public void Setvalue(float value)
        {
            // ToString uses the current culture, so 1.5f becomes "1,5" where the decimal separator
            // is a comma.
            Textvalue = value.ToString();
        }
        public void Setvalue(string value)
        {
            Textvalue = value;
        }
        public void Setvalue(int value)
        {
            Textvalue = value.ToString();
        }
        public void Setvalue(double value)
        {
            Textvalue = value.ToString();
        }

        public void Create(MainView mainView, bool isNumber = false, object text = null, string hint = "",
            LinearLayout.LayoutParams parameters = null, string statictext = "")
        {
            layout = new LinearLayout(mainView.act)
            {
                LayoutParameters = new LinearLayout.LayoutParams(LinearLayout.LayoutParams.MatchParent, LinearLayout.LayoutParams.WrapContent)
                {
                    LeftMargin = 10,
                    RightMargin = 10,
                    BottomMargin = 0,
                    TopMargin = 0

                }
            };
            layout.SetBackgroundResource(Resource.Drawable.style_color_dark);

            editText = new EditText(mainView.act)
            {
                Hint = hint,
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            // Any object is accepted and shown through ToString; null leaves the field empty so
            // the hint shows.
            if (text != null)
            {
                editText.Text = text.ToString();
            }
            editText.SetPadding(5, 1, 5, 1);
            if (isNumber)
            {
                // The number flags allow a sign and a decimal point, so negative and fractional
                // values can be typed.
                editText.InputType = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal | InputTypes.NumberFlagSigned;
            }
            else
            {
                editText.InputType = InputTypes.ClassText;
            }
            // The keyboard's action key shows Done rather than moving to another field.
            editText.ImeOptions = ImeAction.Done;
            editText.SetTextColor(Color.Black);
            editText.TextSize = 14;
            // Removing the EditText background drops its default underline, leaving the layout's
            // drawable as the only frame.
            editText.Background = null;
            layout.AddView(editText);
        }

        public LinearLayout Layout => this.layout;
    }
}
