using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Taltatia.RemoteAccess.App.Utils.Options
{
    /// <summary>
    /// Allows setting value per 'section' of the specified JSON file.
    /// </summary>
    /// <typeparam name="T"> The settings class. </typeparam>
    internal class WritableOptions<T> : IWritableOptions<T> where T : class, new()
    {
        private readonly IHostEnvironment environment;
        private readonly IOptionsMonitor<T> options;
        private readonly IConfigurationRoot configuration;
        private readonly string sectionName;
        private readonly string filePath;
        private readonly string fileDefaultPath;

        /// <inheritdoc />
        public event Action<T> OptionsChanged;

        /// <summary>
        /// Constructor of <see cref="WritableOptions{T}"/> class.
        /// </summary>
        /// <param name="environment"> Builder environment from the Host. </param>
        /// <param name="options"> Options monitor. </param>
        /// <param name="configuration"> Configuration root. </param>
        /// <param name="section"> Section in the JSON file. </param>
        /// <param name="filePath"> Path to the JSON file. </param>
        /// <param name="fileDefaultPath"> Path to the default JSON file - used to initialize the main JSON file if it does not exist. </param>
        public WritableOptions(
            IHostEnvironment environment,
            IOptionsMonitor<T> options,
            IConfigurationRoot configuration,
            string section,
            string filePath,
            string fileDefaultPath)
        {
            this.environment = environment;
            this.options = options;
            this.configuration = configuration;
            this.sectionName = section;
            this.filePath = filePath;
            this.fileDefaultPath = fileDefaultPath;

            // The handler runs on whatever thread raised the change, so OptionsChanged is
            // marshalled onto the WPF dispatcher before subscribers touch UI-bound state.
            options.OnChange(o =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() => OptionsChanged?.Invoke(o));
            });
        }

        /// <inheritdoc />
        public T Value => options.CurrentValue;

        /// <inheritdoc />
        public T Get(string name) => options.Get(name);

        /// <inheritdoc />
        public void Update(Action<T> applyChanges)
        {
            // filePath is relative to the content root; the same combined path is used for
            // creating, reading and writing the file.
            var physicalPath = Path.Combine(environment.ContentRootPath, filePath);
            if (!File.Exists(physicalPath))
            {
                // File does not exist, create it from the default file, if provided
                if (fileDefaultPath != null)
                {
                    // File.Copy throws if the default file is missing, and Update stops there
                    // without writing anything.
                    File.Copy(Path.Combine(environment.ContentRootPath, fileDefaultPath), physicalPath);
                }
                else
                {
                    // Default file not provided => create new one with the section name
                    var section = JsonConvert.SerializeObject(new T());
                    // Builds a document holding only this section, e.g. {"Connections" : {...}}
                    // when sectionName is "Connections" and T serialises to {...}.
                    var initialJson =
                            $"{{\"{sectionName}\" : {section}}}";
                    File.WriteAllText(physicalPath, initialJson);
                }
            }
            var jsonText = File.ReadAllText(physicalPath);

            // A file whose content is the JSON literal null deserialises to null and is rejected
            // here, before any change is applied.
            var document = JsonConvert.DeserializeObject<JObject>(jsonText);
            if (document is null)
                throw new Exception($"Failed to deserialize settings file to save changes. File content: {jsonText}");


            T? sectionObject;
            if (!document.TryGetValue(sectionName, out JToken? sectionToken))
            {
                // A section absent from the file starts from the currently bound options, so
                // values the configuration supplies are kept rather than reset to defaults.
                sectionObject = this.Value == null ? new T() : this.Value;
            }
            else
            {
                sectionObject = JsonConvert.DeserializeObject<T>(sectionToken.ToString());
            }
            if (sectionObject is null)
                throw new Exception($"Failed to deserialize settings section to save changes.\n Section: {sectionToken}");


            applyChanges(sectionObject);

            // Only this section is replaced; every other top-level property of the document is
            // written back as read.
            document[sectionName] = JObject.Parse(JsonConvert.SerializeObject(sectionObject));
            File.WriteAllText(physicalPath, JsonConvert.SerializeObject(document, Formatting.Indented));
            // Reloading makes the monitor raise OnChange, which in turn raises OptionsChanged on
            // the dispatcher.
            configuration.Reload();
        }
    }
}
