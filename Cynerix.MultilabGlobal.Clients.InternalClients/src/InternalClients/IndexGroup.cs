namespace Cynerix.MultilabGlobal.Clients.InternalClients
{
    /// <summary>
    /// ADS index groups of the process image.
    /// </summary>
    public enum IndexGroup : long
    {
        /// <summary>Output bits (ADSIGRP_IOIMAGE_RWOX): the offset is the bit number.</summary>
        Output = 0xF031
    }
}
