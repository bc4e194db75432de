/*
 * Saves UserSettings as indented JSON to settings.json under a JRDBer4TF folder in local
 * application data, and loads it back, returning defaults when no file exists.
 */
using System;
using System.IO;
using System.Text.Json;

namespace JRDBer4TF.Services.Settings
{
    public class UserSettingsCrud
    {
        internal const string AppName = "JRDBer4TF";
        private const string FileName = "settings.json";

        public static void SaveSettings(UserSettings settings)
        {
            var options = new JsonSerializerOptions { WriteIndented = true };
            string json = JsonSerializer.Serialize(settings, options);
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);
            // WriteAllText does not create folders, so this is needed on first save; it does
            // nothing if the folder already exists.
            Directory.CreateDirectory(dir);
            File.WriteAllText(Path.Combine(dir, FileName), json);
        }

        public static UserSettings LoadSettings()
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName, FileName);
            if (!File.Exists(path)) return new UserSettings();

            // A JSON literal null deserializes to null, which the coalesce turns into defaults;
            // malformed JSON still throws.
            return JsonSerializer.Deserialize<UserSettings>(File.ReadAllText(path)) ?? new UserSettings();
        }
    }   
}
