/*
 * Byte multipliers for size units; GigaByte, 1073741824, still fits in an int.
 */
using System;

namespace CommunityServer.Components
{
    public enum DataUnit
    {
        Byte = 1,
        KiloByte = 1024,
        MegaByte = 1024 * 1024,
        GigaByte = 1024 * 1024 * 1024
    }
}
