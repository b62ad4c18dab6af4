using System.Collections.Generic;

namespace Torrino.Shared.Configuration
{
    /// <summary>
    /// Changed zone settings as key/value pairs, keyed by ConfigurationAttribute names as in the
    /// zone's file; PlayerSettings.Update applies them.
    /// </summary>
    public class ChannelSettings : Dictionary<string, string>
    {
    }
}
