/*
 * Binds one setting of a dashboard item to an editor control, converting values between the two,
 * deciding when the editor is shown, and saving the setting to XML and restoring it. A prop reads
 * and writes a named property of its target object through Common.Prop. The editor reports user
 * changes through onEditorValueChange, which re-checks the visibility of every prop that
 * registered through VisibilityProp. When DefaultValueProp is set and the editor's custom-value
 * option is off, the prop mirrors that other prop's value and saves the marker MainValue instead
 * of its own. EnumDescription supplies the display texts for enum choices.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using SkiaSharp;
using static Xamarin.Essentials.Permissions;
using Dasho.UIControlsWrappers;
using Dasho.DashoPropEditors;
using Dasho.DashoItemTypes;
using System.Xml;
using Android.Preferences;

namespace Dasho
{
    class DashoProp : Common.Prop {

        public DashoPropEditorBase Editor { get; set; } = null;
        public string Label { get; set; }
        public Type NativeType { get; set; } = null;
        public bool Advanced { get; set; } = false;
        private DashoProp visibilityProp = null;
        /// <summary>
        /// Assigning a new controlling prop first removes this prop from the old one's
        /// DependantProps, so changes in the old editor no longer reach it.
        /// </summary>
        public DashoProp VisibilityProp {
            get {
                return visibilityProp;
            }
            set {
                if(visibilityProp != null) {
                    visibilityProp.DependantProps.Remove(this);
                }
                this.visibilityProp = value;
                visibilityProp.DependantProps.Add(this);
            }
        }
        /// <summary>
        /// VisibilityPropValue is the choice index that Equal, NotEqual, SmallerThan and
        /// GreaterThan compare against, and VisibilityPropValues is the set used by In and NotIn;
        /// both are read only when the controlling editor is a single-choice editor.
        /// </summary>
        public int VisibilityPropValue { get; set; }
        public List<int> VisibilityPropValues { get; set; } = null;
        public VisibilityPropEquality VisibilityPropEquality { get; set; } = VisibilityPropEquality.Equal;
        private bool visible = true;

        public bool Visible {
            get {
                return visible;
            }
            // Every assignment, even of the current value, reapplies the editor's view state and
            // fires OnVisibilityUpdated.
            set {
                this.visible = value;
                visibilityUpdated();
            }
        }
        
        public DashoProp DefaultValueProp { get; set; } = null;
        public bool NeverShow { get; set; } = false;
        /// <summary>
        /// Passes through to the editor only when its runtime type derives from
        /// DashoPropEditorWithChoices; otherwise get returns null and set does nothing.
        /// </summary>
        public List<object> Choices {
            get {
                if(Editor != null && Editor.GetType().IsSubclassOf(typeof(DashoPropEditorWithChoices))) {
                    return (Editor as DashoPropEditorWithChoices).Choices;
                }
                return null;
            }
            set {
                if (Editor != null && Editor.GetType().IsSubclassOf(typeof(DashoPropEditorWithChoices))) {
                    (Editor as DashoPropEditorWithChoices).Choices = value;
                }
            }
        }

        public bool HasParent { get; set; } = false;
        public List<DashoProp> DependantProps { get; private set; } = new List<DashoProp>();
        public Action<object> OnEditorValueChange { get; set; } = null;
        public Action OnVisibilityUpdated { get; set; } = null;
        public DashoPropsGroup Group { get; set; } = null;

        /// <summary>
        /// T must be an editor type with a (Context, EditorOptions) constructor. The custom-value
        /// checkbox is shown only when a default-value prop exists, and the custom value starts
        /// enabled only when there is none, so such a prop begins by following its default.
        /// </summary>
        public DashoProp(Type T, Context context, object obj = null, string propName = "", string label = "", object defaultValue = null, DashoProp defaultValueProp = null): base(propName, obj, propName, defaultValue) {

            Label = label;
            DefaultValueProp = defaultValueProp;
            Editor = (DashoPropEditorBase)Activator.CreateInstance(T, context, new EditorOptions() { Label = label, ShowCustomValueCheckBox = (defaultValueProp != null), CustomValueEnabled =  (defaultValueProp == null) });
            Editor.OnValueChange += onEditorValueChange;

            // NativeType comes from the target's real property type when the property exists, and
            // every later value conversion uses it.
            if (this.Object.GetType().GetProperty(PropName) != null) {
                NativeType = this.Object.GetType().GetProperty(PropName).PropertyType;
                if (NativeType.IsEnum) {
                    // The descriptions keep the order Enum.GetValues returns, so each list
                    // position matches that enum value's position.
                    this.Choices = Enum.GetValues(NativeType).Cast<Enum>().Select(x => x.GetDescription()).ToList<object>();
                }
            } else {
                NativeType = Editor.DEFAULT_NATIVE_TYPE;
            }
        }
        /// <summary>
        /// Copies the editor state into the target property; SetValueToEditor is its counterpart.
        /// </summary>
        public void SetValueFromEditor() {
            if(Editor != null) {
                // While following the default, the editor's own content is ignored and the default
                // prop's current value is stored instead.
                if(DefaultValueProp != null && !Editor.Options.CustomValueEnabled) {
                    if(Editor is LengthEditor) {
                        setLengthValue(DefaultValueProp.GetValue().ToString());
                        return;
                    } else {
                        SetValue(DefaultValueProp.GetValue());
                        return;
                    }
                }
                
                // Length and VPConditionDetails values are written into the existing objects
                // rather than replaced; all other editors convert their value to NativeType before
                // it is stored.
                if(Editor is LengthEditor) {
                    setLengthValue(Editor.GetEditorValue(null).ToString());
                } else if(Editor is VPConditionEditor) {
                    setVPConditionValue((VPConditionDetails)Editor.GetEditorValue(null));
                } else {
                    SetValue(Editor.GetEditorValue(NativeType));
                }
            }
        }
        public void SetValueToEditor() {
            if(Editor != null) {
                if(DefaultValueProp != null && !Editor.Options.CustomValueEnabled) {
                    Editor.SetEditorValue(DefaultValueProp.GetValue());
                } else {
                    Editor.SetEditorValue(GetValue());
                }
            }
        }
        /// <summary>
        /// Mutates the existing Length object through Set with the editor's text; nothing happens
        /// if the target has no property named PropName.
        /// </summary>
        private void setLengthValue(string val) {
            if (this.Object.GetType().GetProperty(PropName) != null) {
                var property = (Common.Length)Object.GetType().GetProperty(PropName).GetValue(Object);
                property.Set(val);
            }
        }
        /// <summary>
        /// Copies the edited condition into the object already held by the property through Clone,
        /// so that object keeps its identity.
        /// </summary>
        private void setVPConditionValue(VPConditionDetails val) {
            if (this.Object.GetType().GetProperty(PropName) != null) {
				var property = (VPConditionDetails)Object.GetType().GetProperty(PropName).GetValue(Object);
                property.Clone(val);
            }
        }
        /// <summary>
        /// Dependants are checked against the raw editor value, before SetValueFromEditor has
        /// stored anything, so visibility follows the editor live.
        /// </summary>
        private void onEditorValueChange(object newVal) {
            if(DependantProps != null) {
                foreach (var prop in DependantProps) {
                    prop.checkVisibility(newVal);
                }
            }
            if(OnEditorValueChange != null) {
                OnEditorValueChange(newVal);
            }
        }

        /// <summary>
        /// The attribute name is the group name with spaces removed followed by the prop name, so
        /// group "Front Gauge" with prop "Color" gives "FrontGaugeColor"; SetXmlAttrToValue builds
        /// the same name to read it back.
        /// </summary>
        public XmlAttribute GetXmlAttr(XmlDocument doc) {
            var name = Group != null ? Group.Name.Replace(" ", "") + Name : Name;

            XmlAttribute attr = doc.CreateAttribute(name);

            // A prop that follows its default saves only the marker, so on load it takes whatever
            // the default prop holds then.
            if (DefaultValueProp != null && !Editor.Options.CustomValueEnabled) {
                attr.Value = "MainValue";
            } else {

                var value = GetValue();
                if (value != null) {
                    attr.Value = Editor.ConvertToString(value);
                }

                // Handle special case, when saving an image editor output, make sure the related asset is also saved:
                if (Editor is ImageSelectorEditor) {
                    // Image data is embedded only if the document already has an Images element;
                    // empty URLs and URLs starting with "res:" are not embedded.
                    var imgXmlElements = doc.GetElementsByTagName("Images");
                    var imgUrl = Editor.ConvertToString(value);
                    bool isResource = (imgUrl == "" || imgUrl.StartsWith("res:"));
                    if (imgXmlElements.Count > 0 && !isResource) {
                        bool alreadyHasImg = false;
                        // Each URL is stored once, so several props that point to the same image
                        // share one Image element.
                        foreach (XmlElement img in imgXmlElements[0].ChildNodes) {
                            if (img.Attributes["Url"].Value == imgUrl) {
                                alreadyHasImg = true;
                                break;
                            }
                        }
                        if (!alreadyHasImg) {
                            var imgElement = doc.CreateElement("Image");
                            var urlAttr = doc.CreateAttribute("Url");
                            urlAttr.Value = imgUrl;
                            imgElement.Attributes.Append(urlAttr);
                            var dataAttr = doc.CreateAttribute("Data");
                            dataAttr.Value = Common.RoundedImageView.LoadImageFromStorage(imgUrl);
                            imgElement.Attributes.Append(dataAttr);
                            imgXmlElements[0].AppendChild(imgElement);
                        }
                    }
                }
            }
            return attr;
        }
        /// <summary>
        /// A missing attribute leaves both the value and the custom-value option unchanged.
        /// </summary>
        public void SetXmlAttrToValue(XmlElement ele) {
            var name = Group != null ? Group.Name.Replace(" ", "") + Name : Name;
            if (ele.HasAttribute(name)) {
                var attr = ele.Attributes[name];
                // The marker switches the prop back to following its default and converts the
                // default prop's current value, as text, into this prop's type.
                if(attr.Value == "MainValue" && DefaultValueProp != null) {
                    Editor.Options.CustomValueEnabled = false;
                    var newVal = Editor.ConvertFromString(GetValue(), DefaultValueProp.GetValue().ToString(), NativeType);
                    // A Handled result is not written back with SetValue.
                    if (!(newVal is Handled)) {
                        SetValue(newVal);
                    }
                } else {
                    Editor.Options.CustomValueEnabled = true;
                    var newVal = Editor.ConvertFromString(GetValue(), attr.Value, NativeType);
                    if (!(newVal is Handled)) {
                        SetValue(newVal);
                    }
                }
            }
        }

        public void CreateEditorControl(DashoLinearLayout view, int margin, bool showAdvancedSettings) {

                Editor.CreateControl(view, margin);
            // Sets the initial visibility from the controlling prop's stored value, because no
            // editor change event has fired yet for a newly created control.
            if(VisibilityProp != null) {
                checkVisibility(visibilityProp.GetValue());
            }
        }

        public void RemoveEditorControl(DashoLinearLayout view) {
            Editor.RemoveControl(view);
        }

        /// <summary>
        /// val is the controlling prop's value. If that editor is neither a bool nor a
        /// single-choice editor, value stays true and the prop is shown.
        /// </summary>
        private void checkVisibility(object val) {
            
            if(NeverShow) {
                Editor.Hide();
                return;
            }

            if (VisibilityProp != null) {

                bool value = true;
                // For a bool controller, Equal shows the prop when val is true, and any other
                // equality shows it when val is false.
                if (VisibilityProp.Editor is BoolEditor) {
                    if(this.VisibilityPropEquality == VisibilityPropEquality.Equal) {
                        value = (bool)val;
                    } else {
                        value = !((bool)val);
                    }
                } else if(VisibilityProp.Editor is SingleChoiceEditor || VisibilityProp.Editor is SingleChoiceGroupedSearchEditor) {
                    // Choice values are indices: with VisibilityPropValue 2 and SmallerThan, index
                    // 1 shows the prop and index 2 or 3 hides it.
                    if(this.VisibilityPropEquality == VisibilityPropEquality.Equal) {
                        value = ((int)val == VisibilityPropValue);
                    } else if (this.VisibilityPropEquality == VisibilityPropEquality.NotEqual) {
                        value = !((int)val == VisibilityPropValue);
                    } else if (this.VisibilityPropEquality == VisibilityPropEquality.SmallerThan) {
                        value = ((int)val < VisibilityPropValue);
                    } else if (this.VisibilityPropEquality == VisibilityPropEquality.GreaterThan) {
                        value = ((int)val > VisibilityPropValue);
                    } else if(this.VisibilityPropEquality == VisibilityPropEquality.NotIn) {
                        value = !VisibilityPropValues.Contains((int)val);
                    } else if (this.VisibilityPropEquality == VisibilityPropEquality.In) {
                        value = VisibilityPropValues.Contains((int)val);
                    }
                }
                this.Visible = value;
            }
        }

        private void visibilityUpdated() {
            // A NeverShow prop keeps the hidden state set by checkVisibility, but
            // OnVisibilityUpdated still fires.
            if(Editor != null && !NeverShow) {
                Editor.UpdateEditorVisibilty(visible ? ViewStates.Visible : ViewStates.Gone);
            }
            if(OnVisibilityUpdated != null) {
                OnVisibilityUpdated();
            }
        }
    }



    internal static class EnumDescription
    {
        /// <summary>
        /// Returns the DescriptionAttribute text when the enum field has one, otherwise the member
        /// name.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            Type type = value.GetType();
            var name = Enum.GetName(type, value);
            if (name != null)
            {
                var field = type.GetField(name);
                if (field != null)
                    if (Attribute.GetCustomAttribute(field,
                            typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attr)
                    {
                        return attr.Description;
                    }

                return name;
            }

            // Reached when the value matches no single named member, for example a combination of
            // flag values.
            return null;
        }
    }
}
