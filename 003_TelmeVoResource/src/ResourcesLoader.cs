/*
 * Reads resources embedded in the assembly that defines ResourcesLoader, as text or bytes, or
 * lists their names to pass back in. A missing name or any exception gives an empty string or
 * empty array, so callers cannot tell a failed lookup from an empty resource.
 */
using System;
using System.IO;
using System.Reflection;
namespace TelmeVo.Resource
{
    public class ResourcesLoader
    {
        public ResourcesLoader() { }

        public static string GetString(string resourceName)
        {
            var assembly = typeof(ResourcesLoader).GetTypeInfo().Assembly;
            try
            {
                using (Stream? stream = assembly.GetManifestResourceStream(resourceName))
                {
                    // A null stream means no resource has exactly this name.
                    if (stream == null)
                    {
                        return string.Empty;
                    }
                    using StreamReader reader = new StreamReader(stream);
                    // StreamReader decodes as UTF-8 unless the data starts with a byte order mark
                    // naming another encoding.
                    return reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        public static string[] GetNames()
        {
            var assembly = typeof(ResourcesLoader).GetTypeInfo().Assembly;
            string[] resources = assembly.GetManifestResourceNames();
            return resources;
        }

        public static byte[] GetBytes(string resourceName)
        {
            try
            {
                using (Stream? stream = typeof(ResourcesLoader).GetTypeInfo().Assembly.GetManifestResourceStream(resourceName))
                {
                    if (stream == null) return (new byte[0]);

                    // The buffer is sized to the whole resource, taken from the stream's length.
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
            catch
            {
                return (new byte[0]);
            }
        }
    }
}
