/*
 * Current ML search trigger settings: an empty record that inherits every member from version 3.
 */
using System;

namespace LorraLia.OpenCVAuras.Triggers.MLSearch
{
    public record MLSearchTriggerProperties
        : MLSearchTriggerPropertiesV3,
            IEquatable<MLSearchTriggerProperties>
    {
    }
}
