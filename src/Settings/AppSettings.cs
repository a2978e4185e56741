/*
 * Keeps the player's preferences, best score and a counter in a text file in the app's isolated
 * storage, as alternating lines of a key and its value. The constructor loads the file at once. A
 * new instance therefore starts with the saved values or, with no file, the field defaults: audio
 * on, everything else false or zero. Saving rewrites the whole file; loading overwrites only the
 * fields whose keys it finds.
 */
using System;
using System.IO;
using System.IO.IsolatedStorage;

namespace Sakuru.Settings
{
    public class AppSettings
    {
        const string AppSettingsFilename = "settings.txt";

        public bool WasWarningShown;
        public bool IsAudioEnabled=true;
        public bool PauseGame;
        public bool TutorialPlayed;
        public bool RemoveAds;
        public int BestScore;
        public int RateCounter; 

        public AppSettings ()
        {
            LoadSettings ();
        }

        public void SaveSettings()
        {
            using (IsolatedStorageFile isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // The old file is removed and rebuilt, so every save writes all seven key and
                // value pairs.
                if (isolatedStorage.FileExists(AppSettingsFilename))
                {
                    isolatedStorage.DeleteFile(AppSettingsFilename);
                }

                using (var stream = isolatedStorage.CreateFile(AppSettingsFilename))
                {
                    using (StreamWriter sw = new StreamWriter(stream))
                    {
                        sw.WriteLine("warningShown");
                        // Booleans print as "True" or "False", which is why loading compares them
                        // in lower case.
                        sw.WriteLine(WasWarningShown);

                        sw.WriteLine("audioEnabled");
                        sw.WriteLine(IsAudioEnabled);

                        sw.WriteLine("pauseGame");
                        sw.WriteLine(PauseGame);

                        sw.WriteLine("remove_ads");
                        sw.WriteLine(RemoveAds);

                        sw.WriteLine("bestscore");
                        sw.WriteLine(BestScore);

                        sw.WriteLine("rateCounter");
                        sw.WriteLine(RateCounter);

						sw.WriteLine("tutorialPlayed");
						sw.WriteLine(TutorialPlayed);

                        sw.Close();
                    }
                }
            }
        }

        public void LoadSettings ()
        {
            // LOAD SETTINGS
            Stream stream = ReadFile(AppSettingsFilename);

            if (stream == null)
                return;
                        
            using (StreamReader sr = new StreamReader(stream))
            {
                // Each pass consumes two lines, a key then its value; keys may come in any order
                // and unknown keys are skipped.
                while (!sr.EndOfStream)
                {
                    var property = sr.ReadLine();
                    var value = sr.ReadLine();

                    if (property.Equals("warningShown"))
                        WasWarningShown = value.ToLower().Equals("true");

                    if (property.Equals("audioEnabled"))
                        IsAudioEnabled = value.ToLower().Equals("true");

                    if (property.Equals("pauseGame"))
                        PauseGame = value.ToLower().Equals("true");
						
					if (property.Equals("tutorialPlayed"))
						TutorialPlayed = value.ToLower ().Equals ("true");

                    if (property.Equals("remove_ads"))
                        RemoveAds = value.ToLower().Equals("true");

                    if (property.Equals("rateCounter"))
                        RateCounter = Convert.ToInt32(value);

                    if (property.Equals("bestscore"))
                        BestScore = Convert.ToInt32(value);
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing, which LoadSettings takes as keeping the current
        /// values. Otherwise the caller owns the opened stream, and LoadSettings disposes it
        /// through its StreamReader.
        /// </summary>
        public static Stream ReadFile(string path)
        {
			using (var isolatedStorage = IsolatedStorageFile.GetUserStoreForApplication ()) {

				if (!isolatedStorage.FileExists(path))
					return null;

				return isolatedStorage.OpenFile (path, FileMode.Open);
			}
        }
    }
}
