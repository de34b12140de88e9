using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace tgui.lang
{
    /// <summary>
    /// The program's texts, read once from the English string table (en.json) shipped in the
    /// assembly: "msg" holds messages, "help" the hover help by control name.
    /// </summary>
    public class Localisation
    {
        private static Localisation instance;
        private Dictionary<String, Dictionary<String, String>> table;

        private Localisation()
        {
            using (StreamReader reader = new StreamReader(typeof(Localisation).Assembly.GetManifestResourceStream("tgui.lang.en.json")))
            {
                table = JsonConvert.DeserializeObject<Dictionary<String, Dictionary<String, String>>>(reader.ReadToEnd());
            }
        }

        public static Localisation getInstance()
        {
            if (instance == null)
            {
                instance = new Localisation();
            }
            return instance;
        }

        public String getMsg(String key)
        {
            return table["msg"][key];
        }

        // null where the control has no help
        public String getHelp(String name)
        {
            String help;
            return table["help"].TryGetValue(name, out help) ? help : null;
        }
    }
}
