namespace MelnoZa
{
    using System.Collections.Generic;
    using MelnoZa.Common.Options;

    public partial class CommonOptions
    {
        /// <summary>
        /// Tries to get an option object of the requested type from the common options.
        /// </summary>
        /// <param name="key">The option key.</param>
        /// <param name="option">The option, or null when the key is missing or the option is not a <typeparamref name="T"/>.</param>
        /// <returns><c>true</c> if the option is in the list and of the requested type, <c>false</c> if it is not</returns>
        public bool TryGetOption<T>(string key, out T option) where T : Option
        {
            Option found;
            option = commonOptions.TryGetValue(key, out found) ? found as T : null;
            return option != null;
        }
    }
}
