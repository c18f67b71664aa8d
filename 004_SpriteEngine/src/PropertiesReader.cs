/*
 * Turns a JSON properties file into a typed object chosen by its Updater field. Both
 * ReadProperties overloads read the text, one through the platform and one from disk, and pass it
 * to ReadPropertiesFromData. That method parses the text once to read Updater, asks EntityManager
 * for the matching properties type, then parses the text again into that type. Any exception, and
 * any missing or unsupported updater, yields null.
 */
using System;
using System.IO;
using LitJson;

namespace SpriteEngine
{
    public class PropertiesReader
    {
        public static object ReadProperties(string filename, Platform platform)
        {
            try
            {
                string data = platform.ReadAllText(filename);
                return ReadPropertiesFromData(data);
            }
            catch(Exception e)
            {
                // failed me!
                e.ToString();
            }
            return null;
        }

        public static object ReadProperties(string filename)
        {
            try
            {
                string data = File.ReadAllText(filename);
                return ReadPropertiesFromData(data);
            }
            catch(Exception e)
            {
                // failed me!
                e.ToString();
            }
            return null;
        }

        public static object ReadPropertiesFromData(string file_data)
        {
            try
            {
                JsonData json_data = JsonMapper.ToObject(file_data);
                JsonData updater = json_data["Updater"];
                if(null == updater)
                {
                    // not a json file with engine type information
                    return null;
                }
                System.Type t = EntityManager.GetPropertiesTypeForUpdater(updater.ToString());
                if(null == t)
                {
                    // no support for updater
                    return null;
                }

                // A second reader over the raw text is needed because the first pass built a
                // generic JsonData tree, not the typed object.
                JsonReader r = new JsonReader(file_data);
                object data = JsonMapper.ReadValue(t, r, false, null);
                return data;
            }
            catch(System.Exception e)
            {
                // failed me!
                e.ToString();
            }
            return null;
        }
    }
}
