// Stand-in for the Xamarin.Forms Android platform's store of Application.Properties and its system
// resources provider. Part of the stand-in platform; see StandInPlatform.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Xml;
using Xamarin.Essentials.StandIn;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.StandIn
{
    /// <summary>Keeps Application.Properties in the file properties.xml in the device's data folder.</summary>
    internal sealed class PropertiesDeserializer : IDeserializer
    {
        static readonly object fileLock = new object();

        static string FilePath => Path.Combine(StandInDevice.DataFolder, "properties.xml");

        public Task<IDictionary<string, object>> DeserializePropertiesAsync()
        {
            lock (fileLock)
            {
                IDictionary<string, object> properties = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    try
                    {
                        using (var reader = XmlReader.Create(FilePath))
                        {
                            properties = (IDictionary<string, object>)new DataContractSerializer(typeof(Dictionary<string, object>)).ReadObject(reader);
                        }
                    }
                    catch (Exception ex)
                    {
                        // As on a phone, a store that cannot be read starts the app with no properties.
                        Console.WriteLine($"[device] could not read {FilePath}: {ex.Message}");
                    }
                }
                return Task.FromResult(properties);
            }
        }

        public Task SerializePropertiesAsync(IDictionary<string, object> properties)
        {
            lock (fileLock)
            {
                using (var writer = XmlWriter.Create(FilePath))
                {
                    new DataContractSerializer(typeof(Dictionary<string, object>)).WriteObject(writer, new Dictionary<string, object>(properties));
                }
            }
            return Task.CompletedTask;
        }
    }

    internal sealed class SystemResourcesProvider : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }
}
