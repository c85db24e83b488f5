// Part of the device stand-ins in this folder: the phone's own dialogs (the camera, the file chooser)
// ask the phone's user through Ask, which the phone stand-in sets. Until it is set, nothing is chosen.
using System;
using System.Threading.Tasks;

namespace Plugins
{
    public static class DevicePrompt
    {
        /// <summary>
        /// Asks the user to name a file; null when nothing is named.
        /// </summary>
        public static Func<string, Task<string>> Ask = prompt => Task.FromResult<string>(null);
    }
}
