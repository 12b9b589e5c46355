/*
 * Keeps ten access-point slots, each grouping a WiFi, LAN, server and proxy configuration, stored
 * in four parallel arrays indexed by the same byte. The owner passes three delegates to the
 * constructor. Clear and Replace call the owner's delegate first, then update the local arrays.
 * Each getter calls the insert delegate when the slot's WiFi entry is null, then reads the array
 * again. A slot is therefore filled only if that callback stores data, for example through
 * InsertAt.
 */
namespace Valnenix.digiDevice
{
    public class WiFiAccessPoints
    {
        /// <summary>
        /// Valid indexes are 0 to 9; a byte index of 10 or more throws IndexOutOfRangeException in
        /// every accessor.
        /// </summary>
        private const int count = 10;

        #region Events

        private WiFiAccessPointsClear listClear;

        private WiFiAccessPointsInsertAt listInsertAt;
        private WiFiAccessPointsReplace listReplace;
        /// <summary>
        /// Slot i across all four arrays describes one access point.
        /// </summary>
        private WiFiConnection[] wifiConnection = new WiFiConnection[count];
        private LANConnection[] lanConnection = new LANConnection[count];
        private ServerConfiguration[] serverConfiguration = new ServerConfiguration[count];
        private ProxyServer[] proxyServer = new ProxyServer[count];
        #endregion

        internal WiFiAccessPoints(WiFiAccessPointsReplace replace, WiFiAccessPointsClear clear, WiFiAccessPointsInsertAt insert)
        {
            this.listClear = clear;
            this.listInsertAt = insert;
            this.listReplace = replace;
        }


        public void Clear()
        {
            this.listClear();
            // Fresh arrays empty every slot, so the next getter call on any index triggers the
            // insert callback again.
            wifiConnection = new WiFiConnection[count];
            lanConnection = new LANConnection[count];
            serverConfiguration = new ServerConfiguration[count];
            proxyServer = new ProxyServer[count];

        }

        public void Replace(byte position, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy)
        {
            this.listReplace(position, wifi, lan, server, proxy);
            // Stores the same objects locally so later getters return them without calling the
            // insert callback.
            this.InsertAt(position, wifi, lan, server, proxy);
        }


        internal void InsertAt(byte index, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy)
        {
            this.wifiConnection[index] = wifi;
            this.lanConnection[index] = lan;
            this.serverConfiguration[index] = server;
            this.proxyServer[index] = proxy;
        }

        /// <summary>
        ///  IsValid true if SSID is not empty string
        /// </summary>
        public bool IsValid(byte index)
        {
            // Goes through the getter, so checking an empty slot can trigger the insert callback.
            return this.IsValid(this.WiFiConnection(index));
        }

        internal bool IsValid(WiFiConnection wifi)
        {
            return !string.IsNullOrEmpty(wifi.SSID);
        }

        public int Count
        {
            get { return count; }
        }



        public WiFiConnection WiFiConnection(byte index)
        {
            if (this.wifiConnection[index] == null)
            {
                this.listInsertAt(index);
            }
            return this.wifiConnection[index];
        }

        public LANConnection LANConnection(byte index)
        {
            // The LAN, server and proxy getters test the WiFi array, not their own, so a slot
            // counts as loaded once its WiFi entry is set.
            if (this.wifiConnection[index] == null)
            {
                this.listInsertAt(index);
            }
            return this.lanConnection[index];
        }

        public ServerConfiguration ServerConfiguration(byte index)
        {
            if (this.wifiConnection[index] == null)
            {
                this.listInsertAt(index);
            }
            return this.serverConfiguration[index];
        }

        public ProxyServer ProxyServer(byte index)
        {
            if (this.wifiConnection[index] == null)
            {
                this.listInsertAt(index);
            }
            return this.proxyServer[index];
        }
    }
}
