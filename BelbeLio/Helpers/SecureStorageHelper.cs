/*
 * Stores, reads and removes string values by key through Xamarin.Essentials SecureStorage, falling
 * back to the application's persisted Properties dictionary whenever a SecureStorage call throws.
 * All access goes through the one Instance. A value written to the fallback is read back only when
 * a later SecureStorage read also throws.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BelbeLio.Helpers
{
    public sealed class SecureStorageHelper
    {
        private static readonly SecureStorageHelper instance = new SecureStorageHelper();

        SecureStorageHelper() { }

        public static SecureStorageHelper Instance
        {
            get
            {
                return instance;
            }
        }

        public async Task SetAsync(string key, string value)
        {
            try
            {
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception ex)
            {
                // The fallback is saved at once, so the value survives an app restart.
                Application.Current.Properties[key] = value;
                await Application.Current.SavePropertiesAsync();
            }
        }

        public async Task<Object> GetAsync(string key)
        {
            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception ex)
            {
                // Reads the fallback only after SecureStorage throws. A value written there
                // earlier by SetAsync is found under the same key; a key never written gives null.
                Application.Current.Properties.TryGetValue(key, out object value);
                return value;
            }
        }

        public async Task<Boolean> Remove(string key)
        {
            try
            {
                return SecureStorage.Remove(key);
            }
            catch (Exception ex)
            {
                // In the fallback path the key is removed from Properties, but the method still
                // returns false.
                Application.Current.Properties.Remove(key);
                await Application.Current.SavePropertiesAsync();
            }
            return false;
        }

        public async Task RemoveAll()
        {
            try
            {
                SecureStorage.RemoveAll();
            }
            catch (Exception ex)
            {
                // Clears every application property, not only the keys stored through this class.
                Application.Current.Properties.Clear();
                await Application.Current.SavePropertiesAsync();
            }
        }
    }
}
