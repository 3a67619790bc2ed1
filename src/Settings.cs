/*
 * Saves and loads the single static MySettings instance as a small binary file: an Int32 version,
 * a Boolean saying whether settings follow, then the level as Int32 and the mouseWheel flag as
 * Boolean. Save creates or overwrites the file and ignores any error. Load replaces SaveUsSettings
 * with what it read and returns it, keeping the previous value when opening or reading fails.
 */
using System;
using System.IO;

namespace SaveUs
{
    public class Settings
    {
        const int VERSION = 1;
        public static MySettings SaveUsSettings;

        //SAVE
        public static void Save(string fileName)
        {
            Stream stream = null;
            try
            {
                stream = new FileStream(
                    fileName,
                    FileMode.Create,
                    FileAccess.Write,
                    FileShare.None);
                BinaryWriter writer = new BinaryWriter(stream);
                writer.Write(VERSION);
                // The presence flag lets a null SaveUsSettings be saved; loading such a file sets
                // SaveUsSettings to null.
                writer.Write(SaveUsSettings != null);
                if (SaveUsSettings != null)
                {
                    writer.Write(SaveUsSettings.level);
                    writer.Write(SaveUsSettings.mouseWheel);
                }
                writer.Flush();
            }
            catch
            {
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
        }

        //LOAD
        public static MySettings Load(string fileName)
        {
            Stream stream = null;
            try
            {
                stream = new FileStream(
                    fileName,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.None);
                BinaryReader reader = new BinaryReader(stream);
                int version = reader.ReadInt32();
                MySettings loaded = null;
                // The reads must follow exactly the order Save wrote them in. A file cut short
                // throws before SaveUsSettings is assigned.
                if (reader.ReadBoolean())
                {
                    loaded = new MySettings();
                    loaded.level = reader.ReadInt32();
                    loaded.mouseWheel = reader.ReadBoolean();
                }
                SaveUsSettings = loaded;
            }
            catch
            {
                Console.WriteLine("neexistuje:!!!!!");
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                }
            }
            // After a failure this returns whatever SaveUsSettings held before the call, which may
            // be null.
            return SaveUsSettings;
        }
        
    }
}
