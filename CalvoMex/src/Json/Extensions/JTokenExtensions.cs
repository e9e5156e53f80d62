using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.IO;

namespace CalvoMex.Json.Extensions
{
    /// <summary>
    /// <see cref="JToken"/> extensions.
    /// </summary>
    public static class JTokenExtensions
    {
        #region Methods

        /// <summary>
        /// Convert the <see cref="JToken"/> to a pretty printed <see cref="string"/>.
        /// </summary>
        /// <returns>The pretty printed <see cref="string"/>.</returns>
        public static string ToPrettyString(this JToken token)
        {
            using (var stringWriter = new StringWriter())
            {
                // Indented output, four spaces per level.
                using (var jsonTextWriter = new JsonTextWriter(stringWriter) { Formatting = Formatting.Indented, Indentation = 4, IndentChar = ' ' })
                {
                    // The JSON writer is disposed before the text is read, so everything it wrote
                    // has reached the StringWriter.
                    token.WriteTo(jsonTextWriter);
                }
                return stringWriter.ToString();
            }
        }

        #endregion Methods
    }
}
