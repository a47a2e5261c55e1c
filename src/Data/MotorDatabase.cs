/*
 * Builds the list of motor providers from the files in one directory, without looking in
 * subdirectories. Each file is matched by its extension to a JSON, RASP or RockSim provider and
 * kept only when that provider's OpenFile succeeds. Destroy forwards to every provider that Load
 * collected.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace RocketSketch.Data
{
    public class MotorDatabase
    {
        private List<MotorProvider> providers;
        public IEnumerable<MotorProvider> Providers
        {
            get { return providers; }
        }

        public bool Load(string path)
        {
            // The list is replaced before the directory is read, so a failed Load leaves Providers
            // empty rather than holding the previous contents.
            providers = new List<MotorProvider>();

            string[] files;
            try
            {
                files = Directory.GetFiles(path);
            }
            catch (Exception)
            {
                return false;
            }

            foreach (string file in files)
            {
                // The extension is compared exactly, so ".ENG" or any other extension is skipped.
                switch (Path.GetExtension(file))
                {
                    case ".json":
                        MotorProviderJson json = new MotorProviderJson();
                        if (json.OpenFile(file))
                            providers.Add(json);
                        break;

                    case ".eng":
                        MotorProviderRASP rasp = new MotorProviderRASP();
                        if (rasp.OpenFile(file))
                            providers.Add(rasp);
                        break;

                    case ".rse":
                        MotorProviderRockSim rockSim = new MotorProviderRockSim();
                        if (rockSim.OpenFile(file))
                            providers.Add(rockSim);
                        break;
                }
            }

            return true;
        }

        public void Destroy()
        {
            foreach (MotorProvider provider in providers)
            {
                provider.Destroy();
            }
        }
    }
}
