// Stand-in for Xamarin.Essentials' SecureStorage on the device (the package's netstandard assembly
// only throws). Only the members the app calls. Values are kept in the file securestorage.txt in
// the device's data folder, one "key value" line each, both base64; not encrypted.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Xamarin.Essentials.StandIn;

namespace Xamarin.Essentials
{
    /// <summary>
    /// Each call takes the one shared lock and reads the whole file into a dictionary. Changes then
    /// write the whole dictionary back, so a later read sees them. Lines that do not split into
    /// exactly two parts are skipped.
    /// </summary>
    public static class SecureStorage
    {
        static readonly object fileLock = new object();

        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            lock (fileLock)
            {
                Read().TryGetValue(key, out var value);
                return Task.FromResult(value);
            }
        }

        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }
            lock (fileLock)
            {
                var values = Read();
                values[key] = value;
                Write(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (fileLock)
            {
                var values = Read();
                if (!values.Remove(key))
                {
                    return false;
                }
                Write(values);
                return true;
            }
        }

        public static void RemoveAll()
        {
            lock (fileLock)
            {
                Write(new Dictionary<string, string>());
            }
        }

        static string FilePath => Path.Combine(StandInDevice.DataFolder, "securestorage.txt");

        static Dictionary<string, string> Read()
        {
            var values = new Dictionary<string, string>();
            if (!File.Exists(FilePath))
            {
                return values;
            }
            foreach (var line in File.ReadAllLines(FilePath))
            {
                var parts = line.Split(' ');
                if (parts.Length == 2)
                {
                    values[Decode(parts[0])] = Decode(parts[1]);
                }
            }
            return values;
        }

        static void Write(Dictionary<string, string> values)
        {
            File.WriteAllLines(FilePath, values.Select(v => Encode(v.Key) + " " + Encode(v.Value)));
        }

        static string Encode(string text) => Convert.ToBase64String(Encoding.UTF8.GetBytes(text));

        static string Decode(string text) => Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
