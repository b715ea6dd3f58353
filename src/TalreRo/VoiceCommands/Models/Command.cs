/*
 * Holds one voice command: its name, trigger phrases, spoken response and the name of the action
 * to run. These four are the JSON-serialized parts. The editor, spinner, button and view
 * properties are JsonIgnore'd UI bindings. Assigning an editor or the spinner pushes the current
 * model value into it, so the widget shows whatever the model holds at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Android.Widget;
using Android.Views;

namespace TalreRo.VoiceCommands.Models
{
    internal class Command
    {
        private EditText phrasesEditor;
        private EditText responseEditor;
        private EditText nameEditor;
        private Spinner actionSpinner;

        public String Name { get; set; }
        public List<String> Phrases { get; set; }
        public String Response { get; set; }
        public String ActionName { get; set; }

        /// <summary>
        /// Assigning null to this or the other editor setters throws, because each setter writes to
        /// the new widget at once.
        /// </summary>
        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public EditText NameEditor
        {
            get { return nameEditor; }
            set
            {
                nameEditor = value;
                nameEditor.Text = this.Name;
            }
        }

        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public EditText PhrasesEditor
        {
            get
            {
                return phrasesEditor;
            }
            set
            {
                phrasesEditor = value;
                this.phrasesEditor.Text = GetPhrasesString();
            }
        }

        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public EditText ResponseEditor
        {
            get { return responseEditor; }
            set
            {
                responseEditor = value;
                responseEditor.Text = Response;
            }
        }

        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public Spinner ActionSpinner
        {
            get { return actionSpinner; }
            set
            {
                actionSpinner = value;
                // The position comes from the action's place in Actions; an unknown ActionName
                // gives -1.
                actionSpinner.SetSelection(Actions.Instance.GetActionIndex(ActionName));
            }
        }

        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public Button AddPhraseByVoiceBtn { get; set; }
        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public Button DeleteBtn { get; set; }
        [JsonIgnore, JsonProperty(Required = Required.Default)]
        public View View { get; set; }

        public Command()
        {
            // Phrases starts as an empty list, so GetPhrasesString can read Count without a null
            // check.
            Phrases = new List<string>();
        }

        /// <summary>
        /// Joins phrases with ";;": ["open", "lights on"] gives "open;;lights on". A single phrase
        /// is returned as is, and no phrases give an empty string.
        /// </summary>
        public string GetPhrasesString()
        {
            String text = "";
            if (Phrases.Count == 1)
            {
                text = Phrases[0];
            }
            else if (Phrases.Count > 1)
            {
                text = Phrases.Aggregate((i, j) => i + ";;" + j);
            }

            return text;
        }
    }
}
