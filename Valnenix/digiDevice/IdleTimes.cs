namespace Valnenix.digiDevice
{
    /// <summary>
    /// Idle Times of DIGIDLH
    /// </summary>
    public class IdleTimes
    {
        byte[] data;
        
        /// <summary>
        /// Shares the caller's array. Both times are packed into byte 72.
        /// </summary>
        internal IdleTimes(ref byte[] data)
        {
            this.data = data;
        }
        

        /// <summary>
        /// short idle time in minutes (default= 2 minutes)
        /// </summary>
        /// <value>
        /// The short.
        /// </value>
        public uint Short 
        {
            get 
            {
                // Short is the high nibble, 0 to 15. 15 means unset and reads as 2. For example,
                // 0x25 gives Short 2 and Long 5.
                uint x = (uint)(data[72] >> 4);
                if (x == 15)
                {
                    return 2;
                }
                else
                {
                    return x;
                }
            }
            set  
            {
                // Keeps the low nibble and stores only the low 4 bits of value. For example, 18 is
                // stored as 2.
                data[72] = (byte)((data[72] &  (0xFF & 15)) + ((value & 15) << 4));
            }
        
        }



        /// <summary>
        /// Long idle time in minutes (default= 5 minutes)
        /// </summary>
        /// <value>
        /// The long.
        /// </value>
        public uint Long 
        {
            get 
            {
                // Long is the low nibble. 15 means unset and reads as 5.
                uint x = (uint)data[72] & 15;
                if (x == 15)  
                {
                    return 5;
                }
                else
                {
                    return x;
                }
            }
            set  
            {
                // Keeps the high nibble and stores only the low 4 bits of value.
                data[72] = (byte)((data[72] & (0xFF&240)) + (value & 15));
            }

        
        }
    

    
        public byte[] ToBytes()
        {

            // Returns the whole shared array.
            return data;
        }
            
    }
}
