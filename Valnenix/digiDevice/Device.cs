/*
 * Wraps one connected device behind typed properties and methods. Each member builds a request
 * through Protocol, sends it with the connection's ExecuteCommand and decodes the reply bytes.
 * Most configuration properties read their section on first access and cache the decoded object in
 * a field; setters write the section back and replace that cache. Some collection objects get
 * delegates so they can write, clear or reload entries on the device themselves. File operations
 * first probe which file system the device uses and cache that answer, then follow either a
 * page-and-block path or a 512-byte-block path. Slow commands raise the connection's request
 * timeout and set it back to the default once the command returns, and the connection's battery
 * and data events are re-raised with the Device as sender until Close unhooks them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ObveRix.Utilities;
using Valnenix.System;
using Valnenix.digiDevice.Files;
using System.IO;

namespace Valnenix.digiDevice
{
  /// <summary>
  /// Built only inside the assembly, around a connection it does not open itself; Reboot is the
  /// only member here that disconnects it.
  /// </summary>
  public class Device
  {
    /// <summary>
    /// Every command passes through this connection. Close sets it to null, after which any member
    /// that sends a command fails with a NullReferenceException.
    /// </summary>
    private ConnectionBase connection;
    /// <summary>
    /// The fields from here on are lazily filled caches: each stays null until its property is
    /// first read, and some are set back to null so the next read asks the device again.
    /// </summary>
    private DeviceIdentity identity;
    private FirmwareVersion version;
    private FirmwareVersion languagesVersion;
    private DirectoryListItems directoryList;
    /// <summary>
    /// Used only on the SD file system. Both sdFileDirectoryList and FileStatus set it to null, so
    /// the next UnarchivedFiles call reads the list from the device again.
    /// </summary>
    private List<DirectoryListItem> unarchivedFiles;
    private DownloadLogItems downloadLog;
    private LastDownloadItems lastDownloads;
    /// <summary>
    /// Holds the enum's default value until the FileSystem property has probed the device; after
    /// that the detected value is kept for the life of this object.
    /// </summary>
    private FileSystem fileSystem;
    private DeviceConfiguration deviceConfiguration;
    private WiFiAccessPoints wifiAccessPoints;
    private WiFiAccessPoint wifiAccessPoint;
    private LANConnection lanConnection;
    private MobileNetwork mobileNetwork;
    private MobileNetworks mobileNetworks;
    private ProxyServer proxyServer;
    private ServerConfiguration serverConfiguration;
    /// <summary>
    /// Read and written through the same configuration section as serverConfiguration, but cached
    /// as a separate object.
    /// </summary>
    private ServerConfiguration fileForwardingServer;
    private WiFiConnection wifiConnection;
    private WiFiConnections wifiConnections;
    private FileForwarding fileForwarding;
    private VUDownloadOptions vuDownloadOptions;

    /// <summary>
    /// Internal, so only code in this assembly can subscribe; it fires when the connection reports
    /// a low battery.
    /// </summary>
    internal event EventHandler BatteryLow;
    public event FileProgressEventHandler Progress;
    public event DataEventHandler DataReceived;
    public event DataEventHandler DataSent;

    private void OnBatteryLow()
    {
      // The handler is copied to a local before the null test, so an unsubscribe between the test
      // and the call cannot leave a null delegate to invoke.
      EventHandler handler = this.BatteryLow;
      if (handler != null) handler(this, new EventArgs());
    }
    /// <summary>
    /// The three protected virtual raisers let a subclass intercept the public events; each uses
    /// the same copy-then-test pattern as OnBatteryLow.
    /// </summary>
    protected virtual void OnProgress(FileProgressEventArgs e)
    {
      FileProgressEventHandler handler = this.Progress;
      if (handler != null) handler(this, e);
    }
    protected virtual void OnDataReceived(DataEventArgs e)
    {
      DataEventHandler handler = this.DataReceived;
      if (handler != null) handler(this, e);
    }
    protected virtual void OnDataSent(DataEventArgs e)
    {
      DataEventHandler handler = this.DataSent;
      if (handler != null) handler(this, e);
    }

    /// <summary>
    /// Subscribes to the connection's three events so that they reach subscribers of this Device;
    /// Close removes exactly these three handlers again.
    /// </summary>
    internal Device(ConnectionBase connection)
    {
      this.connection = connection;

      this.connection.BatteryLow += new EventHandler(connection_BatteryLow);
      this.connection.DataReceived += new DataEventHandler(connection_DataReceived);
      this.connection.DataSent += new DataEventHandler(connection_DataSent);
    }
    /// <summary>
    /// The finalizer only unhooks the event handlers through Close; it does not disconnect the
    /// connection.
    /// </summary>
    ~Device()
    {
      this.Close();
    }
    /// <summary>
    /// A second call does nothing because the field is then null. Removing with new delegate
    /// instances works because delegates compare equal when target and method match.
    /// </summary>
    internal void Close()
    {
      if (this.connection != null)
      {
        this.connection.BatteryLow -= new EventHandler(connection_BatteryLow);
        this.connection.DataReceived -= new DataEventHandler(connection_DataReceived);
        this.connection.DataSent -= new DataEventHandler(connection_DataSent);
        this.connection = null;
      }
    }

    /// <summary>
    /// These handlers pass the connection's events on with this Device as sender; the data events
    /// hand on the original event arguments unchanged.
    /// </summary>
    private void connection_BatteryLow(object sender, EventArgs e)
    {
      this.OnBatteryLow();
    }
    private void connection_DataReceived(object sender, DataEventArgs e)
    {
      this.OnDataReceived(e);
    }
    private void connection_DataSent(object sender, DataEventArgs e)
    {
      this.OnDataSent(e);
    }

    /// <summary>
    /// Any connection that is not an HIDConnection, including a null one after Close, is reported
    /// as a USB serial port.
    /// </summary>
    public ConnectionType ConnectionType
    {
      get
      {
        if (this.connection is HIDConnection)
          return ConnectionType.USBHid;

        return ConnectionType.USBSerialPort;
      }
    }
    public string ConnectionPath
    {
      get
      {
        return this.connection.ConnectionPath;
      }
    }
    public DateTime LastCommandTime
    {
      get { return this.connection.LastCommandTime; }
    }

    /// <summary>
    /// The DeviceIdentity receives a delegate instead of bytes, so it can issue the identity read
    /// itself when it needs the data; the object is created once and then cached.
    /// </summary>
    public DeviceIdentity Identity
    {
      get
      {
        if (this.identity == null)
          this.identity = new DeviceIdentity(delegate { return this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceIdentity)); });
        return this.identity;
      }
      // The setter body is empty, so assignments compile and are silently ignored.
      set
      {
      }
    }
    /// <summary>
    /// Read once and cached. IsFeatureSupported compares against this value, so the first feature
    /// check on some device types is what sends this command.
    /// </summary>
    public FirmwareVersion FirmwareVersion
    {
      get
      {
        if (this.version == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.FirmwareVersion());
          this.version = new FirmwareVersion(bytes);
        }
        return this.version;
      }
    }
    /// <summary>
    /// The version depends on the device type: digifob reads its own section, the four types listed
    /// first have none, and every other type gets version 0.0.
    /// </summary>
    public FirmwareVersion LanguagesVersion
    {
      get
      {
        if (this.languagesVersion == null)
        {
          switch (this.Identity.DeviceType)
          {
            case DeviceTypes.Unsupported:
            case DeviceTypes.digifobpro:
            case DeviceTypes.digipostpro:
            case DeviceTypes.iTrack:
              // Returns null without caching, so every call for these types runs the switch again;
              // Identity itself is cached, so no command is repeated.
              return null;
            case DeviceTypes.digifob:
              byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.LanguagesVersion));
              this.languagesVersion = new FirmwareVersion(bytes);
              break;
            default:
              this.languagesVersion = new FirmwareVersion(0, 0);
              break;
          }
        }
        return this.languagesVersion;
      }
    }
    /// <summary>
    /// Not cached: every read sends one command per language index, up to 32, and stops at the
    /// first index whose reply decodes to an empty name. Example: names at indexes 0 and 1 and an
    /// empty reply at 2 cost three commands and give two languages.
    /// </summary>
    public Languages Languages
    {
      get
      {
        byte index = 0;
        Languages languages = new Languages();
        while (index < 32)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.Languages(index));
          string languageName = ByteArray.ToString(bytes, 0, bytes.Length);
          if (string.IsNullOrEmpty(languageName)) break;
          languages.Add(new Language(index, languageName));
          index++;
        }
        // Sorting happens only after collection, and each Language keeps the device index it was
        // read with, so reordering does not change which index a language maps to.
        languages.Sort();
        return languages;
      }
    }

    public void Message(byte x1, byte y1, byte x2, byte y2, string text)
    {
      this.connection.ExecuteCommand(Protocol.Message(x1, y1, x2, y2, text));
    }
    public void ShowPopup(int codepage, string text)
    {
      this.connection.ExecuteCommand(Protocol.ShowPopup(codepage, text));
    }

    /// <summary>
    /// The getter decodes a TimeReal from offset 0 of the reply; the setter sends the value and
    /// ignores the reply.
    /// </summary>
    public TimeReal UTCDate
    {
      get
      {
        byte[] bytes = this.connection.ExecuteCommand(Protocol.UTCDate());
        return ByteArray.ToTimeReal(bytes, 0);
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.UTCDate(value));
      }
    }
    /// <summary>
    /// RequestTimeout is raised to 10 for this command only and set back to DefaultRequestTimeout
    /// after it returns.
    /// </summary>
    public void Backup()
    {
      this.connection.RequestTimeout = 10;
      this.connection.ExecuteCommand(Protocol.Backup());
      this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
    }
    /// <summary>
    /// On the original file system the file must be an archive-firmware file, checked from the
    /// status byte before any restore is sent; on SD no file ID is sent at all and the timeout is
    /// 10 instead of 5.
    /// </summary>
    public void Restore(ushort fileID)
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original :
          byte[] bytes = this.connection.ExecuteCommand(Protocol.OriginalFileInfo((byte)fileID));
          // Only the low four bits are compared. Example: a status byte of 0x3E has low bits 0x0E,
          // which is 14, and passes; 0x3F gives 15 and throws FirmwareFileException.
          if ((bytes[0] & 0x0F) == 14/* archive firmware */)
          {
            this.connection.RequestTimeout = 5;
            this.connection.ExecuteCommand(Protocol.Restore((byte)fileID));
            this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
          }
          else
            throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);
          break;
        case FileSystem.SD:
          this.connection.RequestTimeout = 10;
          this.connection.ExecuteCommand(Protocol.Restore());
          this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
          break;
        default:
          throw new FileSystemUnknownException();
      }
    }

    /// <summary>
    /// BeginConfiguration and EndConfiguration bracket a session; UploadFile wraps uploads to the
    /// original file system in them and ignores a failure from either call.
    /// </summary>
    public void BeginConfiguration()
    {
      this.connection.ExecuteCommand(Protocol.BeginConfiguration());
    }
    public void EndConfiguration()
    {
      this.connection.ExecuteCommand(Protocol.EndConfiguration());
    }
    /// <summary>
    /// The connection is disconnected as soon as the reboot command is answered, so the device has
    /// to be connected again before any further call.
    /// </summary>
    public void Reboot()
    {
      this.connection.ExecuteCommand(Protocol.Reboot());
      this.connection.Disconnect();
    }

    /// <summary>
    /// The first two bytes of the reply are read as the number of free blocks; UploadFile compares
    /// this with the file's size in blocks before writing anything.
    /// </summary>
    public int FreeBlocks()
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original :
          return ByteArray.ToInt16(this.connection.ExecuteCommand(Protocol.OriginalFreeBlocks()), 0);
        case FileSystem.SD :
          return ByteArray.ToInt16(this.connection.ExecuteCommand(Protocol.SDFreeBlocks()), 0);
        default:
          throw new FileSystemUnknownException();
      }
    }

    /// <summary>
    /// The collection receives the refresh delegate matching the file system, so it reloads the
    /// directory itself; FileStatus drops this cached object so a new one is built on the next
    /// read.
    /// </summary>
    public DirectoryListItems DirectoryList
    {
      get
      {
        if (this.directoryList == null)
        {
          switch (this.FileSystem)
          {
            case FileSystem.Original:
              this.directoryList = new DirectoryListItems(new DirectoryListItemsRefresh(this.originalFileDirectoryList));
              break;
            case FileSystem.SD:
              this.directoryList = new DirectoryListItems(new DirectoryListItemsRefresh(this.sdFileDirectoryList));
              break;
            default:
              throw new FileSystemUnknownException();
          }
        }
        return this.directoryList;
      }
    }
    /// <summary>
    /// SD only; the original file system throws NotSupportedException before any command is sent.
    /// </summary>
    public List<DirectoryListItem> UnarchivedFiles()
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original :
          throw new NotSupportedException();
        case FileSystem.SD :
          if (this.unarchivedFiles == null)
          {
            this.unarchivedFiles = new List<DirectoryListItem>();
            // Up to 4096 entries are read. The first empty reply ends the list, and the result is
            // cached until the directory is re-listed or a file status is set.
            for (ushort fileIndex = 0; fileIndex < 4096; fileIndex++)
            {
              byte[] bytes = this.connection.ExecuteCommand(Protocol.SDUnarchivedFiles(fileIndex));
              if (bytes.Length == 0) break;
              // Record layout: bytes 0-1 file ID, byte 2 source, byte 3 status, bytes 4-6 length,
              // bytes 7-10 date, then 120 bytes of name from offset 11, the same layout that
              // sdFileDirectoryList reads.
              DirectoryListItem file = new DirectoryListItem
                (
                    ByteArray.ToUInt16(bytes, 0),               // file id
                    (Bit)bytes[2],                              // filesystem source
                    bytes[3],                                   // status (archived-1bit)
                    ByteArray.ToUInt24(bytes, 4),               // file length
                    ByteArray.ToTimeReal(bytes, 7),             // file date
                    ByteArray.Subbyte(bytes, 11, 120)           // file name
                );
              this.unarchivedFiles.Add(file);
            }
          }
          return this.unarchivedFiles;
        default:
          throw new FileSystemUnknownException();
      }
    }
    /// <summary>
    /// Original answers from the directory list's own count of unarchived card and vehicle files;
    /// SD answers true when the device reports at least one unarchived file.
    /// </summary>
    public bool IsArchiveRequired
    {
      get 
      {
        switch (this.FileSystem)
        {
          case FileSystem.Original:
            return (this.DirectoryList.IsArchiveRequired);
          case FileSystem.SD:
            return (this.UnarchivedFiles().Count != 0);
          default:
            throw new FileSystemUnknownException();
        }
      }
    }

    /// <summary>
    /// Built from directory pages read at rising offsets, each reply holding any number of 32-byte
    /// entries. The clear delegate erases the log on the device and drops this cache, so the next
    /// read starts over.
    /// </summary>
    public DownloadLogItems DownloadLog
    {
      get
      {
        if (this.downloadLog == null)
        {
          this.downloadLog = new DownloadLogItems(delegate
            {
              this.connection.ExecuteCommand(Protocol.DownloadLogClear());
              this.downloadLog = null;
            });
          // The offset grows by 8 per request. Original casts it to a byte and stops once it
          // reaches 256, so at most 32 requests (0, 8 … 248). SD uses a ushort that wraps from
          // 65528 to 0, ending after at most 8192 requests.
          ushort directoryOffset = 0;
          do
          {
            int offset = 0;
            byte[] bytes;
            switch (this.FileSystem)
            {
              case FileSystem.Original :
                bytes = this.connection.ExecuteCommand(Protocol.OriginalDownloadLogDirectory((byte)directoryOffset));
                break;
              case FileSystem.SD :
                bytes = this.connection.ExecuteCommand(Protocol.SDDownloadLogDirectory(directoryOffset));
                break;
              default:
                throw new FileSystemUnknownException();
            }
            // An empty reply leaves the do-while at once, so a short log ends before the offset
            // limits are reached.
            if (bytes.Length == 0) break;
            while (offset < bytes.Length)
            {
              // Each 32-byte entry: byte 0 reason code, bytes 1-3 file ID, bytes 4-7 date, bytes
              // 8-31 registration. A 96-byte reply yields three entries.
              byte[] entry = ByteArray.Subbyte(bytes, offset, 32);
              this.downloadLog.Add
              (
                  new DownloadLogItem
                      (
                          entry[0],                             // reason code
                          ByteArray.ToUInt24(entry, 1),         // file id
                          ByteArray.ToTimeReal(entry, 4),       // date
                          ByteArray.Subbyte(entry, 8, 24)       // vrn
                      )
              );
              offset += 32;
            }
            // The do-while test reads FileSystem again on each pass, which is only a field read
            // once the file system has been detected.
            directoryOffset += 8;
          } while (
                    (this.FileSystem == FileSystem.Original && directoryOffset < 256) ||
                    (this.FileSystem == FileSystem.SD && directoryOffset > 0)
                  );
        }
        return this.downloadLog;
      }
    }
    /// <summary>
    /// A count is read first, then one entry per index. The add delegate writes a new entry
    /// straight to the device; the clear delegate clears the device list and drops this cache.
    /// </summary>
    public LastDownloadItems LastDownloads
    {
      get
      {
        if (this.lastDownloads == null)
        {
          this.lastDownloads = new LastDownloadItems
          (
              delegate(string registration, TimeReal lastDownload)
              {
                this.connection.ExecuteCommand(Protocol.LastDownloadsAdd(registration, lastDownload));
              },
              delegate
              {
                this.connection.ExecuteCommand(Protocol.LastDownloadsClear());
                this.lastDownloads = null;
              }
          );
          byte[] bytes = this.connection.ExecuteCommand(Protocol.LastDownloadsCount());
          // The count is unsigned 16-bit and the loop variable a ushort, so every index up to
          // 65534 can be sent.
          int count = ByteArray.ToUInt16(bytes, 0);
          for (ushort i = 0; i < count; i++)
          {
            // Each entry has 14 bytes of ISO-8859-1 registration, cut at the first NUL character,
            // followed by a TimeReal at offset 14.
            bytes = this.connection.ExecuteCommand(Protocol.LastDownloadsRead(i));
            Encoding encoding = Encoding.GetEncoding("iso-8859-1");
            this.lastDownloads.Add
            (
                new LastDownloadItem
                (
                    i,
                    Device.TrimFromNullChar(encoding.GetString(ByteArray.Subbyte(bytes, 0, 14))),       // registration number
                    ByteArray.ToTimeReal(bytes, 14)                                                     // last download
                )
            );
          }
        }
        return this.lastDownloads;
      }
    }

    /// <summary>
    /// Detection relies on SDFreeBlocks failing on devices without an SD file system. Any exception
    /// from the probe, of any type, selects Original, and the result is then cached.
    /// </summary>
    public FileSystem FileSystem
    {
      get
      {
        // The enum's default value is used as the marker for "not yet probed".
        if (this.fileSystem == default(Valnenix.digiDevice.FileSystem))
        {
          try
          {
            // if SDFreeBlocks successful then SD file system else Ta-2.0 File System
            this.connection.ExecuteCommand(Protocol.SDFreeBlocks());
            this.fileSystem = Valnenix.digiDevice.FileSystem.SD;
          }
          catch
          {
            this.fileSystem = Valnenix.digiDevice.FileSystem.Original;
          }
        }
        return this.fileSystem;
      }
    }

    /// <summary>
    /// Original reads 256-byte pages addressed by block and page; SD reads 512-byte blocks by
    /// index. Both trim the last piece to the file length and raise Progress after every piece.
    /// </summary>
    public byte[] DownloadFile(DirectoryListItem file)
    {
      int progressMinimum = 0;
      switch (this.FileSystem)
      {
        case FileSystem.Original:
          // Example: a 600-byte file gives (599 / 256) + 1 = 3 pages; a 512-byte file gives 2.
          int progressLimit = ((file.Length - 1) / 256) + 1;    // number of 256-byte blocks including partial final block (if any)
          this.OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, 0));
          // The reply lists the numbers of the blocks holding the file. It is copied because the
          // bytes variable is reused for page replies.
          byte[] bytes = this.connection.ExecuteCommand(Protocol.OriginalFileBlocks((byte)file.FileID));
          // do not extend data file with additional 0 elements
          int dCount = bytes.Length;
          byte[] dynamicBlocks = new byte[dCount];
          Array.Copy(bytes, dynamicBlocks, dCount);
          Valnenix.System.ByteArray fileData = new ByteArray(0);
          int blockCount = 0;
          // Each listed block holds 256 pages: the page index counts 0 to 255, then wraps to 0 and
          // moves to the next entry of dynamicBlocks.
          byte block = 0;
          do
          {
            bytes = this.connection.ExecuteCommand(Protocol.OriginalFileRead(dynamicBlocks[blockCount], block));
            // Example for 600 bytes: 256, 256 and then 88 bytes are appended, and the loop ends
            // when the length reaches 600.
            fileData.Append(bytes, Math.Min(256, file.Length - fileData.Length));
            if (block == 255)
            {
              block = 0;
              blockCount++;
            }
            else
              block++;
            // The value equals the number of pages read so far; after page 255 of the first block
            // it reports 0 + 1 × 256 = 256.
            OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, block + (blockCount * 256)));
          }
          while (fileData.Length < file.Length);
          return fileData.ToBytes();
        case FileSystem.SD:
          // SD progress counts bytes, not blocks. Example: 1300 bytes take three reads, appending
          // 512, 512 and 276 bytes.
          progressLimit = file.Length;
          fileData = new ByteArray(0);
          ushort blockIndex = 0;
          do
          {
            byte[] fileBlock = this.connection.ExecuteCommand(Protocol.SDFileRead(file.FileID, blockIndex));
            fileData.Append(fileBlock, Math.Min(512, file.Length - fileData.Length));
            blockIndex++;
            OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, fileData.Length));
          }
          while (fileData.Length < file.Length);
          return fileData.ToBytes();
        default:
          throw new FileSystemUnknownException();
      }
    }
    /// <summary>
    /// Analysis data begins at page AnalysisFilePageOffset of the file; only the original file
    /// system supports it.
    /// </summary>
    public byte[] DownloadAnalysis(DirectoryListItem file)
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original :
          byte[] fileBlock = this.connection.ExecuteCommand(Protocol.OriginalFileRead((byte)file.FileID, Protocol.Memory.AnalysisFilePageOffset));
          // Byte 3 of the first page gives the length in 128-byte units. Example: a value of 9
          // gives 1280 bytes, and (1279 / 256) + 1 = 5 pages are expected.
          int expectedLength = (fileBlock[3] + 1) * 128;        // specified maximum
          int progressMinimum = 0;
          int progressExpected = ((expectedLength - 1) / 256) + 1;
          this.OnProgress(new FileProgressEventArgs(progressMinimum, progressExpected, 0));
          Valnenix.System.ByteArray buffer = new ByteArray(0);
          // The first page is already in hand, so the loop appends before it reads. Progress
          // counts pages relative to the offset, and block is an int that is cast to a byte when
          // the next page is requested.
          int block = Protocol.Memory.AnalysisFilePageOffset;
          do
          {
            buffer.Append(fileBlock, Math.Min(256, expectedLength - buffer.Length));
            block++;
            this.OnProgress(new FileProgressEventArgs(progressMinimum, progressExpected, block - Protocol.Memory.AnalysisFilePageOffset));
            // Breaking here avoids requesting a page beyond the expected length.
            if (buffer.Length >= expectedLength) break;
            fileBlock = this.connection.ExecuteCommand(Protocol.OriginalFileRead((byte)file.FileID, (byte)block));
          }
          while (true);
          return buffer.ToBytes();
        case FileSystem.SD:
          throw new NotSupportedException();
        default:
          throw new FileSystemUnknownException();
      }
    }

    /// <summary>
    /// Returns the new file ID; an SD firmware upgrade returns 0xFFFF because no file is created.
    /// </summary>
    public ushort UploadFile(string filename)
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original:
          int freeBlocks;
          try
          {
            // A failure to begin or end the session is ignored. A failure in the upload itself
            // still propagates, after EndConfiguration has been tried.
            this.BeginConfiguration();
          }
          catch
          { }
          try
          {
            return this.UploadFileOriginalFileSystem(filename);
          }
          finally
          {
            try
            {
              this.EndConfiguration();
            }
            catch
            { }
          }
        case FileSystem.SD:
          // Free blocks are read before the file is examined and compared only after the header is
          // built.
          freeBlocks = this.FreeBlocks();

          DeviceFile file = new DeviceFile(filename);
          Types fileType = file.Type;
          byte[] header;
          if (fileType == Types.UpgradeFirmware)
          {
            Firmware firmware = file.Firmware;
            if (!firmware.IsChecksumCorrect())
              throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);

            // Firmware meant for this serial number takes the firmware path, portable firmware
            // becomes a custom file, and any other firmware throws.
            if (firmware.IsUpgradeAllowed(this.Identity.SerialNumber))
              return this.UploadFirmwareSDFileSystem(filename);
            else if (firmware.IsPortableAllowed(this.Identity.SerialNumber))
              fileType = Types.Custom;             // portable firmware always uploaded as a custom file
            else
              throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
          }
          // Custom files get a 60-byte header built here instead of the file's own header.
          if (fileType == Types.Custom)
          {
            Encoding encoding = TachographEncoding.GetEncoding(1/* Latin-1 */);
            ByteArray data = new ByteArray(60);
            // Bytes 0-3 hold the local file's last write time and byte 4 the custom marker 1.
            data.SetRange(0, ByteArray.FromTimeReal((TimeReal)File.GetLastWriteTime(filename)));
            data[4] = (byte)1/* custom */;
            // The name is cut to 51 characters plus the first four of the extension, dot included.
            // Example: "quarterly.xlsx" becomes "quarterly.xls". With one byte per character, 5 +
            // 51 + 4 = 60, so the longest name ends at the header's last byte.
            data.SetRange(5, encoding.GetBytes(ObveRix.Utilities.StringHelper.Left(global::System.IO.Path.GetFileNameWithoutExtension(filename), 51) + ObveRix.Utilities.StringHelper.Left(global::System.IO.Path.GetExtension(filename), 4)));
            header = data.ToBytes();
          }
          else
            header = file.GetDeviceFileHeader();

          // Dividing as decimal and taking Ceiling counts a partial block as a whole one, so a
          // file one byte past a whole number of blocks needs one more. The per-file limit is
          // checked before the free-block count.
          if (Math.Ceiling(1.0M * (decimal)file.Length / Protocol.Memory.BlockSize) > Protocol.Memory.MaxBlocksPerFile) throw new Valnenix.digiDevice.FileSizeExceededException();

          if (Math.Ceiling(1.0M * (decimal)file.Length / Protocol.Memory.BlockSize) > freeBlocks)
            throw new MemoryFullException(freeBlocks, file.Length);
          return this.UploadFileSDFileSystem(filename, fileType, header);
        default:
          throw new FileSystemUnknownException();
      }
    }
    /// <summary>
    /// Checks the file, creates it on the device, which returns its block list, writes 256-byte
    /// pages, then sets the file type. The returned ID is the first byte of the block list.
    /// </summary>
    private byte UploadFileOriginalFileSystem(string filename)
    {
      byte fileID = 0;
      DeviceFile file = new DeviceFile(filename);
      Types fileType = file.Type;
      int fileSize = file.Length;
      bool stripUpgradeFirmware = false;

      // The same firmware checks as UploadFile, except that portable firmware keeps its own
      // PortableFirmware type here.
      if (fileType == Types.UpgradeFirmware)
      {
        Firmware firmware = file.Firmware;
        if (!firmware.IsChecksumCorrect())
          throw new FirmwareFileException(Properties.Resources.FirmwareFileNotRecognised);

        if (!firmware.IsUpgradeAllowed(this.Identity.SerialNumber))
        {
          if (firmware.IsPortableAllowed(this.Identity.SerialNumber))
            fileType = Types.PortableFirmware;
          else
            throw new FirmwareFileException(Properties.Resources.FirmwareFileDeviceMismatch);
        }
        // These upgrade firmwares (digiTRK_V10) have an additional 8 x 8-byte blocks before a 16 x 4-byte block
        // Compared to other more modern upgrade firmwares containing a single 8 x 8 byte block
        if (firmware.GetDeviceFileHeader()[4] == 0xAA)
          stripUpgradeFirmware = true;
      }

      int progressMinimum = 0;
      int freeBlocks = this.FreeBlocks();
      using (global::System.IO.FileStream data = new FileStream(filename, FileMode.Open, FileAccess.Read, global::System.IO.FileShare.Read))
      {
        // Applies only to a file that kept the UpgradeFirmware type: skipping the first 64 bytes
        // both shortens the declared size and starts reading after them.
        if ((fileType == Types.UpgradeFirmware) && stripUpgradeFirmware)
        {
          fileSize -= 64;
          data.Position = 64;
        }

        // Size checks use the size after any 64-byte skip, with the same block rounding as the SD
        // path.
        if (Math.Ceiling(1.0M * (decimal)fileSize / Protocol.Memory.BlockSize) > Protocol.Memory.MaxBlocksPerFile) throw new Valnenix.digiDevice.FileSizeExceededException();

        if (Math.Ceiling(1.0M * (decimal)fileSize / Protocol.Memory.BlockSize) > freeBlocks)
          throw new MemoryFullException(freeBlocks, fileSize);
        this.connection.RequestTimeout = 10;
        // The create reply lists the block numbers assigned to the file; its first byte doubles as
        // the file ID.
        byte[] bytes = this.connection.ExecuteCommand(Protocol.OriginalFileCreate(fileType, fileSize, file.GetDeviceFileHeader()));
        this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
        int dCount;
        byte[] dynamicBlocks = new byte[dCount = bytes.Length];
        Array.Copy(bytes, dynamicBlocks, dCount);
        fileID = dynamicBlocks[0];
        // Progress runs in 256-byte pages: a 600-byte file gives a limit of 3.
        int progressLimit = (int)Math.Ceiling(1.0M * (decimal)fileSize / 256);
        OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, 0));
        BinaryReader reader = new BinaryReader(data);
        int byteCount = 0, blockID = 0;
        byte block = 0;
        while (true)
        {
          byte[] pageData = new byte[256];
          // Read returns 0 at the end of the stream, which reports full progress and leaves the
          // loop.
          if ((byteCount = reader.Read(pageData, 0, 256)) == 0)
          {
            OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, progressLimit));
            break;
          }
          // Each page is shrunk to the bytes actually read, so the last page is not padded: 600
          // bytes are sent as 256, 256 and 88.
          Array.Resize(ref pageData, byteCount);
          this.connection.ExecuteCommand(Protocol.OriginalFileWrite(dynamicBlocks[blockID], block, pageData));
          // Same block and page addressing as DownloadFile: 256 pages per listed block, then the
          // next entry.
          if (block == 255)
          {
            block = 0;
            blockID++;
          }
          else
            block++;
          OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, block + (blockID * 256)));
        }
        reader.Close();
      }
      // The file type is set only after every page is written, with the timeout raised to 30.
      this.connection.RequestTimeout = 30;
      this.connection.ExecuteCommand(Protocol.OriginalFileType(fileID, fileType));
      this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
      return fileID;
    }
    /// <summary>
    /// Streams firmware in 516-byte chunks without creating a file. It returns 0xFFFF, the ID that
    /// DeleteFile skips on SD.
    /// </summary>
    private ushort UploadFirmwareSDFileSystem(string filename)
    {
      using (global::System.IO.FileStream data = new FileStream(filename, FileMode.Open, FileAccess.Read, global::System.IO.FileShare.Read))
      {
        int progressMinimum = 0;
        int progressLimit = (int)data.Length;
        OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, 0));
        BinaryReader reader = new BinaryReader(data);
        bool isFirstWrite = true;
        while (true)
        {
          // A fresh zeroed buffer is sent whole every time, so the last chunk is padded: 1100
          // bytes go out as 516, 516, then 68 data bytes and 448 zeros.
          byte[] block = new byte[516];
          if (reader.Read(block, 0, block.Length) == 0)
          {
            OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, progressLimit));
            break;
          }
          // Only the first write gets a timeout of 20. On an AcknowledgeTimeoutException the same
          // chunk is sent once more at the default timeout, and a second failure propagates.
          if (isFirstWrite)
            connection.RequestTimeout = 20;

          try
          {
            this.connection.ExecuteCommand(Protocol.WriteFirmware(block));
          }
          catch (AcknowledgeTimeoutException)
          {
            connection.RequestTimeout = connection.DefaultRequestTimeout;
            this.connection.ExecuteCommand(Protocol.WriteFirmware(block));
          }
          connection.RequestTimeout = connection.DefaultRequestTimeout;
          isFirstWrite = false;
          // Progress is the stream position in bytes, so it reaches the file length on the last
          // chunk.
          OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, (int)data.Position));
        }
        reader.Close();
      }
      return 0xFFFF;
    }
    /// <summary>
    /// Creates the file with its length and header and gets back a 16-bit ID. It then writes
    /// 512-byte blocks by index and finally sets the file type.
    /// </summary>
    private ushort UploadFileSDFileSystem(string filename, Types type, byte[] header)
    {
      using (global::System.IO.FileStream data = new FileStream(filename, FileMode.Open, FileAccess.Read, global::System.IO.FileShare.Read))
      {
        this.connection.RequestTimeout = 10;
        byte[] bytes = this.connection.ExecuteCommand(Protocol.SDFileCreate((int)data.Length, header));
        this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
        ushort fileID = ByteArray.ToUInt16(bytes, 0);
        int progressMinimum = 0;
        int progressLimit = (int)data.Length;
        OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, 0));
        BinaryReader reader = new BinaryReader(data);
        ushort fileBlock = 0;
        while (true)
        {
          // The zeroed buffer is always sent whole, so the last block is padded: 1300 bytes go out
          // as blocks 0, 1 and 2, the last holding 276 data bytes.
          byte[] block = new byte[512];
          if (reader.Read(block, 0, block.Length) == 0)
          {
            OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, progressLimit));
            break;
          }
          this.connection.ExecuteCommand(Protocol.SDFileWrite(fileID, fileBlock, block));
          OnProgress(new FileProgressEventArgs(progressMinimum, progressLimit, (int)data.Position));
          fileBlock++;
        }
        // The type is sent only after all data, with the timeout raised to 10.
        this.connection.RequestTimeout = 10;
        this.connection.ExecuteCommand(Protocol.SDFileType(fileID, type));
        this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
        reader.Close();

        return fileID;
      }
    }

    /// <summary>
    /// Deleting everything on the original file system gets a timeout of 600; SD uses the default
    /// timeout.
    /// </summary>
    public void DeleteAllFiles()
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original:
          this.connection.RequestTimeout = 600;
          this.connection.ExecuteCommand(Protocol.OriginalDeleteAllFiles());
          this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
          break;
        case FileSystem.SD:
          this.connection.ExecuteCommand(Protocol.SDDeleteAllFiles());
          break;
        default:
          throw new FileSystemUnknownException();
      }
    }
    /// <summary>
    /// On SD, 0xFFFF is the ID returned for firmware uploads and is ignored. Original IDs are cast
    /// to byte, so only the low eight bits are sent.
    /// </summary>
    public void DeleteFile(ushort fileID)
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original:
          this.connection.RequestTimeout = 600;
          this.connection.ExecuteCommand(Protocol.OriginalDeleteFile((byte)fileID));
          this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
          break;
        case FileSystem.SD:
          if (fileID == 0xFFFF) return;
          this.connection.ExecuteCommand(Protocol.SDDeleteFile(fileID));
          break;
        default:
          throw new FileSystemUnknownException();
      }
    }
    /// <summary>
    /// SD stores only the archived flag: a status with the Archived bit sends High, anything else
    /// Low, and other bits are dropped. Both paths drop the cached directory, and SD also drops the
    /// unarchived list.
    /// </summary>
    public void FileStatus(ushort fileID, Status status)
    {
      switch (this.FileSystem)
      {
        case FileSystem.Original:
          this.connection.ExecuteCommand(Protocol.OriginalFileStatus((byte)fileID, status));
          this.directoryList = null;        // invalidate
          break;
        case FileSystem.SD:
          this.connection.ExecuteCommand(Protocol.SDFileArchived(fileID, (status & Status.Archived) == Status.Archived ? Bit.High : Bit.Low));
          this.directoryList = null;        // invalidate
          this.unarchivedFiles = null;      // invalidate
          break;
        default:
          throw new FileSystemUnknownException();
      }
    }

    /// <summary>
    /// A single zero byte is written to the factory-reset section. The device status is then zeroed
    /// by reading, clearing and writing it back, and a DigiDeviceException in that step is ignored.
    /// </summary>
    public void FactoryReset()
    {
      this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.FactoryReset, new byte[1]));
      // reset device status
      try
      {
        byte[] status = this.DeviceStatus;
        for (int i = 0; i < status.Length; i++)
          status[i] = 0;
        this.DeviceStatus = status;
      }
      catch (DigiDeviceException)
      { }
    }

    /// <summary>
    /// Not cached on reading: every get reads the section and builds a new object whose class
    /// depends on the device type. Unlisted types get the base DeviceConfiguration.
    /// </summary>
    public DeviceConfiguration DeviceConfiguration
    {
      get
      {
        // The device type is needed to choose the class; Identity is cached, so this costs a
        // command only the first time.
        DeviceTypes deviceType = this.Identity.DeviceType;
        byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceConfiguration));
        switch (deviceType)
        {
          case DeviceTypes.digifobpro:
            this.deviceConfiguration = new Valnenix.digiDevice.digifobproConfiguration(bytes);
            break;
          case DeviceTypes.digifobpro2:
            this.deviceConfiguration = new Valnenix.digiDevice.digifobpro2Configuration(bytes);
            break;
          case DeviceTypes.digivu:
            this.deviceConfiguration = new Valnenix.digiDevice.digivuConfiguration(bytes);
            break;
          case DeviceTypes.digivu2:
            this.deviceConfiguration = new Valnenix.digiDevice.digivu2Configuration(bytes);
            break;
          case DeviceTypes.digipostpro:
            this.deviceConfiguration = new Valnenix.digiDevice.digipostproConfiguration(bytes);
            break;
          case DeviceTypes.digipostpro2:
            this.deviceConfiguration = new Valnenix.digiDevice.digipostpro2Configuration(bytes);
            break;
          case DeviceTypes.digidl:
            this.deviceConfiguration = new Valnenix.digiDevice.digidlConfiguration(bytes);
            break;
          case DeviceTypes.digidleex:
            this.deviceConfiguration = new Valnenix.digiDevice.digiDLeexConfiguration(bytes);
            break;
          case DeviceTypes.digiTRK:
            this.deviceConfiguration = new digiTRKConfiguration(bytes);
            break;
          case DeviceTypes.digidlb:
            this.deviceConfiguration = new digidlbConfiguration(bytes);
            break;
          case DeviceTypes.digidlh:
            this.deviceConfiguration = new digidlhConfiguration(bytes);
            break;
          case DeviceTypes.FMSGPSMod:
            this.deviceConfiguration = new FMSGPSModConfiguration(bytes);
            break;
          case DeviceTypes.digidls:
            this.deviceConfiguration = new digidlsConfiguration(bytes);
            break;
          default:
            this.deviceConfiguration = new DeviceConfiguration(bytes);
            break;
        }

        return this.deviceConfiguration;
      }
      // The value's bytes are written before it becomes the stored object, so a failed write
      // leaves the field unchanged.
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.DeviceConfiguration, value.ToBytes()));
        this.deviceConfiguration = value;
      }
    }
    /// <summary>
    /// Reads index 0 of the status section and returns the raw reply; the setter writes the
    /// caller's array unchanged.
    /// </summary>
    public byte[] DeviceStatus
    {
      get 
      {
        return this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.DeviceStatus, 0)); 
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.DeviceStatus, value));
      }
    }

    public byte[] CurrentStatus(byte index)
    {
      return this.connection.ExecuteCommand(Protocol.CurrentStatus(index));
    }

    /// <summary>
    /// Built with three delegates. One saves a position to the WiFi, LAN, Server and Proxy indexed
    /// sections. One clears positions 0 to 9 of the WiFi section only. One loads a position.
    /// </summary>
    public WiFiAccessPoints WiFiAccessPoints
    {
      get
      {
        if (this.wifiAccessPoints == null)
        {
          this.wifiAccessPoints = new WiFiAccessPoints
          (
              delegate(byte position, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy)
              {
                this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.WiFi, position, wifi.ToBytes()));
                this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.LAN, position, lan.ToBytes()));
                this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.Server, position, server.ToBytes()));
                this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.Proxy, position, proxy.ToBytes()));
              },
              delegate
              {
                // Clearing writes a default WiFiConnection to each of ten positions; the LAN,
                // server and proxy sections are left as they are.
                for (byte i = 0; i < 10; i++)
                  this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.WiFi, i, (new WiFiConnection()).ToBytes()));
              },
              delegate(byte position)
              {
                // retrieve the parameters
                WiFiConnection wifi = new WiFiConnection(this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.IndexedSections.WiFi, position)));
                // The load delegate reads the wifiAccessPoints field, which is set by the time the
                // delegate runs. An invalid WiFi entry skips the other three reads and gets
                // default objects.
                if (wifiAccessPoints.IsValid(wifi))
                {
                  LANConnection lan = new LANConnection(this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.IndexedSections.LAN, position)));
                  ServerConfiguration server = new ServerConfiguration(this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.IndexedSections.Server, position)));
                  ProxyServer proxy = new ProxyServer(this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.IndexedSections.Proxy, position)));
                  wifiAccessPoints.InsertAt(position, wifi, lan, server, proxy);
                }
                else
                  wifiAccessPoints.InsertAt(position, wifi, new LANConnection(), new ServerConfiguration(), new ProxyServer());
              }
          );
        }
        return this.wifiAccessPoints;
      }
    }
    /// <summary>
    /// Read once from its section and cached; the setter writes first and then replaces the cache.
    /// </summary>
    public WiFiAccessPoint WiFiAccessPoint
    {
      get
      {
        if (this.wifiAccessPoint == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.WiFiAccessPoint));
          this.wifiAccessPoint = new WiFiAccessPoint(bytes);
        }
        return this.wifiAccessPoint;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.WiFiAccessPoint, value.ToBytes()));
        this.wifiAccessPoint = value;
      }
    }
    public LANConnection LANConnection
    {
      get
      {
        if (this.lanConnection == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.LANConnection));
          this.lanConnection = new LANConnection(bytes);
        }
        return this.lanConnection;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.LANConnection, value.ToBytes()));
        this.lanConnection = value;
      }
    }
    /// <summary>
    /// Uses section 67, which is also the first of the twelve APN sections that MobileNetworks
    /// reads.
    /// </summary>
    public MobileNetwork MobileNetwork
    {
      get
      {
        if (this.mobileNetwork == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)67/* selected mobile network */));
          this.mobileNetwork = new MobileNetwork(bytes);
        }
        return this.mobileNetwork;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)67/* selected mobile network */, value.ToBytes()));
        this.mobileNetwork = value;
      }
    }
    /// <summary>
    /// Section 66 holds the list data and gets a write-back delegate. Sections 67 to 78 are then
    /// read as twelve networks.
    /// </summary>
    public MobileNetworks MobileNetworks
    {
      get
      {
        if (this.mobileNetworks == null)
        {
          byte[] b = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)66));
          this.mobileNetworks = new MobileNetworks(b, delegate(byte[] bytes)
            {
              this.connection.ExecuteCommand(Valnenix.digiDevice.Protocol.ConfigWrite((byte)66, bytes));
            });
          for (byte i = 0; i < 12; i++)
          {
            b = this.connection.ExecuteCommand(Protocol.ConfigRead((byte)(67 + i)/* APN configurations */));
            this.mobileNetworks.Add(new MobileNetwork(b));
          }
        }
        return this.mobileNetworks;
      }
      // Networks are written in order from section 67, and the rest, up to twelve, are filled with
      // 96 zero bytes. Example: three networks write 67 to 69 and zero 70 to 78.
      set
      {
        int index = 0;
        foreach (MobileNetwork network in value)
        {
          this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)(67 + index)/* APN configurations */, network.ToBytes()));
          index++;
        }
        while (index < 12)
        {
          this.connection.ExecuteCommand(Protocol.ConfigWrite((byte)(67 + index)/* APN configurations */, new byte[96]));
          index++;
        }
      }
    }
    /// <summary>
    /// The network-info read is required and any exception from it propagates. The SIM and IMEI
    /// reads are optional and stay empty arrays when they raise DigiDeviceException.
    /// </summary>
    public MobileNetworkInfo MobileNetworkInfo()
    {
      // The empty initial value is always replaced or left behind by the exception, since the read
      // below has no catch.
      byte[] networkInfo = new byte[] { };
      // it seems that Gr35 may not be present, but there is no way of determining this without issuing it
      // and handling the DigiDeviceException
      networkInfo = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.MobileNetworkInfo));

      byte[] simNumber = new byte[] { };
      try
      {
        // if Gr35, will return; else exception thrown
        simNumber = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.SIMNumber));
      }
      catch (DigiDeviceException)
      { }

      byte[] imeiNumber = new byte[] { };
      try
      {
        // if Gr35, will return; else exception thrown
        imeiNumber = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.IMEINumber));
      }
      catch (DigiDeviceException)
      { }

      return new MobileNetworkInfo(networkInfo, simNumber, imeiNumber);
    }
    /// <summary>
    /// Read once from its section and cached; a write goes to the device before the cache is
    /// replaced.
    /// </summary>
    public ProxyServer ProxyServer
    {
      get
      {
        if (this.proxyServer == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.ProxyServer));
          this.proxyServer = new ProxyServer(bytes);
        }
        return this.proxyServer;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.ProxyServer, value.ToBytes()));
        this.proxyServer = value;
      }
    }
    public ServerConfiguration ServerConfiguration
    {
      get
      {
        if (this.serverConfiguration == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.ServerConfiguration));
          this.serverConfiguration = new ServerConfiguration(bytes);
        }
        return this.serverConfiguration;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.ServerConfiguration, value.ToBytes()));
        this.serverConfiguration = value;
      }
    }
    public ServerConfiguration FileForwardingServer
    {
      get
      {
        if (this.fileForwardingServer == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.ServerConfiguration));
          this.fileForwardingServer = new ServerConfiguration(bytes);
        }
        return this.fileForwardingServer;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.ServerConfiguration, value.ToBytes()));
        this.fileForwardingServer = value;
      }
    }
    /// <summary>
    /// The single WiFi section, cached after the first read; the indexed WiFi slots are handled by
    /// WiFiConnections.
    /// </summary>
    public WiFiConnection WiFiConnection
    {
      get
      {
        if (this.wifiConnection == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.Wifi));
          this.wifiConnection = new WiFiConnection(bytes);
        }
        return this.wifiConnection;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.Wifi, value.ToBytes()));
        this.wifiConnection = value;
      }
    }
    /// <summary>
    /// Reads up to 16 indexed WiFi slots and stops at the first empty SSID, so a gap hides any
    /// later slots. The setter writes in order and clears the remaining slots.
    /// </summary>
    public WiFiConnections WiFiConnections
    {
      get
      {
        if (this.wifiConnections == null)
        {
          this.wifiConnections = new WiFiConnections();
          for (byte index = 0; index < 16; index++)
          {
            WiFiConnection wifiConnection = new WiFiConnection(this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.IndexedSections.WiFi, index)));
            if (string.IsNullOrEmpty(wifiConnection.SSID)) break;
            this.wifiConnections.Add(wifiConnection);
          }
        }
        return this.wifiConnections;
      }
      set
      {
        byte index = 0;
        foreach (WiFiConnection wifiConnection in value)
        {
          this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.WiFi, index, wifiConnection.ToBytes()));
          index++;
        }
        // Each remaining slot is overwritten with 194 zero bytes. Example: two connections write
        // slots 0 and 1 and clear 2 to 15.
        while (index < 16)
        {
          this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.IndexedSections.WiFi, index, new byte[194]));
          index++;
        }
        this.wifiConnections = value;
      }
    }
    /// <summary>
    /// The main section is read first because the parameter array it yields decides how many value
    /// sections, indexed by i, are read; each value is decoded as an IA5 string.
    /// </summary>
    public FileForwarding FileForwarding
    {
      get
      {
        if (this.fileForwarding == null)
        {
          byte[] bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.FileForwarding));
          this.fileForwarding = new FileForwarding(bytes);
          for (byte i = 0; i < this.fileForwarding.FileForwardingParameters.Length; i++)
          {
            bytes = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.FileForwardingParamValues, i));
            this.fileForwarding.FileForwardingParameters[i].Value = ByteArray.ToIA5String(bytes);
          }
        }
        return this.fileForwarding;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.FileForwarding, value.ToBytes()));
        for (byte i = 0; i < value.FileForwardingParameters.Length; i++)
        {
          // Each value goes into a zeroed 128-byte buffer from offset 0, so shorter values are
          // padded with zeros.
          ByteArray data = new ByteArray(128);
          data.SetRange(0, ByteArray.FromIA5String(value.FileForwardingParameters[i].Value));
          this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.FileForwardingParamValues, i, data.ToBytes()));
        }
        this.fileForwarding = value;
      }
    }    
    /// <summary>
    /// The scan gets a timeout of 600. The reply is ASCII text split on CR LF, with empty lines
    /// dropped.
    /// </summary>
    public WiFiScanInfoCollection WiFiScan()
    {
      WiFiScanInfoCollection wifiInfos = new WiFiScanInfoCollection();
      this.connection.RequestTimeout = 600;
      byte[] bytes = this.connection.ExecuteCommand(Protocol.WiFiScan());
      this.connection.RequestTimeout = this.connection.DefaultRequestTimeout;
      string response = Encoding.ASCII.GetString(bytes, 0, bytes.Length);    // CR/LF terminated strings
      string[] entries = response.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);    // list of wifi signals
      foreach (string entry in entries)
      {
        try
        {
          // Fields 1, 3 and 4 are used. Example: x,3,y,70,"Office" gives security 3, RSSI 70 and
          // SSID Office. A line with fewer than five fields or a number outside 0 to 255 throws
          // inside the try and is skipped.
          string[] items = entry.Split(new char[]{','}); // comma separated items
          WiFiScanInfo info = new WiFiScanInfo
          (
              Convert.ToByte(items[1]),           // security
              Convert.ToByte(items[3]),           // RSSI
              items[4].Replace("\"", "")          // SSID
          );
          wifiInfos.Add(info);
        }
        catch
        { }
      }
      return wifiInfos;
    }

    /// <summary>
    /// Four sections are always read. The date-range section is read only when IsFeatureSupported
    /// allows it, which is digivu firmware 2.4 or later, and the setter follows the same rule.
    /// </summary>
    public VUDownloadOptions VUDownloadOptions
    {
      get
      {
        if (this.vuDownloadOptions == null)
        {
          this.vuDownloadOptions = new VUDownloadOptions();
          byte[] data = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.VULatest));
          this.vuDownloadOptions.LatestBytes = data;
          data = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.VUAll));
          this.vuDownloadOptions.AllBytes = data;
          data = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.VUCustom));
          this.vuDownloadOptions.CustomBytes = data;
          data = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.VUSpecial));
          this.vuDownloadOptions.Special = data;
          if (this.IsFeatureSupported(Feature.VUDownloadDateRange))
          {
            data = this.connection.ExecuteCommand(Protocol.ConfigRead(Protocol.ConfigSections.VUDownloadDateRange));
            this.vuDownloadOptions.DownloadDateRangeBytes = data;
          }
        }
        return this.vuDownloadOptions;
      }
      set
      {
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.VULatest, value.LatestBytes));
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.VUAll, value.AllBytes));
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.VUCustom, value.CustomBytes));
        this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.VUSpecial, value.Special));
        if (this.IsFeatureSupported(Feature.VUDownloadDateRange))
        {
          this.connection.ExecuteCommand(Protocol.ConfigWrite(Protocol.ConfigSections.VUDownloadDateRange, value.DownloadDateRangeBytes));
        }
        this.vuDownloadOptions = value;
      }
    }

    /// <summary>
    /// These members pass their arguments straight to Protocol and return the raw reply, with no
    /// checks on address, length or section.
    /// </summary>
    public byte[] EEPROMRead(uint address, ushort length)
    {
      return this.connection.ExecuteCommand(Protocol.EEPROMRead(address, length));
    }
    public void EEPROMWrite(uint address, byte[] data)
    {
      this.connection.ExecuteCommand(Protocol.EEPROMWrite(address, data));
    }
    public void EEPROMWrite(byte[] data)
    {
      this.connection.ExecuteCommand(Protocol.EEPROMWrite(data));
    }

    public byte[] I2CCommand(byte address, byte readLength, byte[] payload)
    {
      return this.connection.ExecuteCommand(Protocol.I2CCommand(address, readLength, payload));
    }

    public byte[] ConfigRead(byte section)
    {
      return this.connection.ExecuteCommand(Protocol.ConfigRead(section));
    }
    public void ConfigWrite(byte section, byte[] data)
    {
      this.connection.ExecuteCommand(Protocol.ConfigWrite(section, data));
    }

    public bool IsBatteryLow { get; internal set; }

    /// <summary>
    /// Reply byte 0: 5 gives 0, and 0 to 4 map to 20 to 100. Any value above 5 gives 100.
    /// </summary>
    public int BatteryLevel()
    {
      byte[] bytes = this.connection.ExecuteCommand(Protocol.BatteryLevel());
      if (bytes[0] == 5) return 0;       // very low
      else if (bytes[0] >= 0 && bytes[0] < 5) return (bytes[0] + 1) * 20;   // 0 -> 20%, 1 -> 40%, 2 -> 60%, 3 -> 80%, 4 -> 100%
      else return 100;    // on charge
    }

    /// <summary>
    /// Every case reads Identity.DeviceType and some read FirmwareVersion; both are cached, so only
    /// the first call sends commands. Features without a case give false.
    /// </summary>
    public bool IsFeatureSupported(Feature feature)
    {
      switch (feature)
      {
        case Feature.AutoArchive:
          return
                 this.Identity.DeviceType == DeviceTypes.digivu ||
                 this.Identity.DeviceType == DeviceTypes.digivu2 ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro2;
        case Feature.AutoDeleteMode:
          // In C#, && binds tighter than ||, so each version condition applies only to the type
          // beside it: digivu and digivu2 qualify at any version, while digifobpro needs 1.50 or
          // later.
          return this.Identity.DeviceType == DeviceTypes.digivu ||
                 this.Identity.DeviceType == DeviceTypes.digivu2 ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50) ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro2;
        case Feature.CurrentStatus:
          return
                 this.Identity.DeviceType == DeviceTypes.digidl ||
                 this.Identity.DeviceType == DeviceTypes.digidleex ||
                 this.Identity.DeviceType == DeviceTypes.digidlh ||
                 this.Identity.DeviceType == DeviceTypes.digidls ||
                 this.Identity.DeviceType == DeviceTypes.digiTRK ||
                 this.Identity.DeviceType == DeviceTypes.digidlb ||
                 this.Identity.DeviceType == DeviceTypes.FMSGPSMod;
        case Feature.DeviceStatus:
          return 
                 this.Identity.DeviceType == DeviceTypes.digidl ||
                 this.Identity.DeviceType == DeviceTypes.digidleex ||
                 this.Identity.DeviceType == DeviceTypes.digiTRK;
        case Feature.DownloadSpeed:
          return
                 this.Identity.DeviceType == DeviceTypes.digivu && this.FirmwareVersion >= new FirmwareVersion(1, 4) ||
                 this.Identity.DeviceType == DeviceTypes.digivu2 ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(2, 0) ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro2;
        case Feature.FirmwareUpgradeable:
            // True for every device type, with no command sent.
            return true;          
        case Feature.HasFileSystem:
          // True for every type except digiTRK and FMSGPSMod, including types added to the enum
          // later.
          return 
                 this.Identity.DeviceType != DeviceTypes.digiTRK  && this.Identity.DeviceType != DeviceTypes.FMSGPSMod;
        case Feature.IsBatteryPowered:
          return this.Identity.DeviceType == DeviceTypes.digifobpro2;
        case Feature.Modem:
          return this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(2,0);
        case Feature.PowerSave:
          return this.Identity.DeviceType == DeviceTypes.digifobpro;
        case Feature.Printer:
          return this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 51);
        case Feature.SpecialDownloadIncludeActivity:
          return this.Identity.DeviceType == DeviceTypes.digivu ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50);
        case Feature.VUDownloadLog:
          return this.Identity.DeviceType == DeviceTypes.digivu ||
                 this.Identity.DeviceType == DeviceTypes.digivu2 ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50) ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro2;
        case Feature.VUDownloadDateRange:
          return this.Identity.DeviceType == DeviceTypes.digivu && this.FirmwareVersion >= new FirmwareVersion(2, 4);
        case Feature.VUDownloadSinceLast:
          return this.Identity.DeviceType == DeviceTypes.digivu ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(1, 50);
        case Feature.VUDownloadVULast:
          return this.Identity.DeviceType == DeviceTypes.digivu && this.FirmwareVersion >= new FirmwareVersion(1, 08) ||
                 this.Identity.DeviceType == DeviceTypes.digifobpro && this.FirmwareVersion >= new FirmwareVersion(2, 4);
        case Feature.UsesTimeZone:
          // digivu is 2000..01..01, but then later 2007..01..01 uses GPS clock, so can assume all digivu has access to self.Identity.UsesTimeZone...
          // It is used in later firmwares of digifob Pro, at least that used by the device LCD, but can't distinguish...
          return this.Identity.DeviceType == DeviceTypes.digifobpro || this.Identity.DeviceType == DeviceTypes.digipostpro;
        case Feature.UsesLocalTimeOffset:
          return this.Identity.DeviceType == DeviceTypes.digifob || this.Identity.DeviceType == DeviceTypes.digifobpro2 || this.Identity.DeviceType == DeviceTypes.digipostpro2;
        case Feature.IsMassStorageDevice:
          return this.Identity.DeviceType == DeviceTypes.digivu2  || this.Identity.DeviceType == DeviceTypes.digifobpro2;
        case Feature.UsesClockChip:
          return this.Identity.DeviceType == DeviceTypes.digifobpro2 || this.Identity.DeviceType == DeviceTypes.digipostpro2;
        case Feature.IsMultilingual:
          return this.Identity.DeviceType == DeviceTypes.digifobpro2  || this.Identity.DeviceType == DeviceTypes.digipostpro2;
        case Feature.UsesWiFiAdaptor:
          return this.Identity.DeviceType == DeviceTypes.digifobpro2 && this.FirmwareVersion >= new FirmwareVersion(1, 7);
        case Feature.UsesWiFiScan:
          return this.Identity.DeviceType == DeviceTypes.digipostpro2 || this.Identity.DeviceType == DeviceTypes.digifobpro2 || this.Identity.DeviceType == DeviceTypes.digidl || this.Identity.DeviceType == DeviceTypes.digidleex;
        case Feature.ChooseServerType:
          return this.Identity.DeviceType == DeviceTypes.digipostpro2;
        default :
          return false;
      }
    }

    /// <summary>
    /// Example: "AB12CDE\0\0\0" becomes "AB12CDE"; a string with no NUL is returned unchanged.
    /// </summary>
    private static string TrimFromNullChar(string text)
    {
      int index = text.IndexOf('\0');
      return index < 0 ? text : text.Substring(0, index);
    }

    /// <summary>
    /// Refresh delegate for the original file system. One command lists the file IDs, then one info
    /// command per ID follows. Unarchived driver-card, workshop-card and vehicle-unit files are
    /// counted through the out parameter.
    /// </summary>
    private List<DirectoryListItem> originalFileDirectoryList(out int requiresArchiving)
    {
      requiresArchiving = 0;
      // The timeout of 5 applies only to the list command; the per-file info reads use the
      // default.
      this.connection.RequestTimeout = 5;
      List<DirectoryListItem> directory = new List<DirectoryListItem>();
      byte[] fileList = this.connection.ExecuteCommand(Protocol.OriginalFileDirectory());
      this.connection.RequestTimeout = connection.DefaultRequestTimeout;
      // Each byte of the reply is one file ID, so the ID can be sent back to the device directly
      // in the info request.
      foreach (byte fileID in fileList)
      {
        byte[] fileInfo = this.connection.ExecuteCommand(Protocol.OriginalFileInfo(fileID));
        DirectoryListItem file = new DirectoryListItem
        (
            fileID,                                 // file id
            fileInfo[0],                            // status (type-4bits, status-4bits)
            ByteArray.ToUInt24(fileInfo, 1),        // file length
            ByteArray.ToTimeReal(fileInfo, 4),      // file date
            ByteArray.Subbyte(fileInfo, 8, 56)      // file name
        );
        // Only files without the Archived flag are counted, and among those only the three card
        // and vehicle types.
        if ((file.Status & Status.Archived) != Status.Archived)
        {
          if (
                file.Type == Types.DriverCard ||
                file.Type == Types.WorkshopCard ||
                file.Type == Types.VehicleUnit
              )
            requiresArchiving++;
        }
        directory.Add(file);
      }
      return directory;
    }
    /// <summary>
    /// SD refresh delegate: records are read one index at a time, up to 4096, until an empty reply.
    /// Only driver-card and vehicle-unit files are counted, not workshop cards.
    /// </summary>
    private List<DirectoryListItem> sdFileDirectoryList(out int requiresArchiving)
    {
      requiresArchiving = 0;
      // A fresh directory read can change which files are unarchived, so the cached unarchived
      // list is dropped here too.
      this.unarchivedFiles = null;      // will request next time any property/method is called (through issue of Protocol.SDUnarchivedFiles())
      List<DirectoryListItem> directory = new List<DirectoryListItem>();
      for (ushort fileIndex = 0; fileIndex < 4096; fileIndex++)
      {
        byte[] bytes = this.connection.ExecuteCommand(Protocol.SDFileDirectory(fileIndex));
        if (bytes.Length == 0) break;
        DirectoryListItem file = new DirectoryListItem
          (
              ByteArray.ToUInt16(bytes, 0),       // file id
              (Bit)bytes[2],       // filesystem source
              bytes[3],       // status (archived-1bit, type-4bits)
              ByteArray.ToUInt24(bytes, 4),       // file length
              ByteArray.ToTimeReal(bytes, 7),       // file date
              ByteArray.Subbyte(bytes, 11, 120)       // file name
          );
        if ((file.Status & Status.Archived) != Status.Archived)
        {
          if (
               file.Type == Types.DriverCard ||
               file.Type == Types.VehicleUnit
             )
            requiresArchiving++;
        }
        directory.Add(file);
      }

      return directory;
    }
  }
}
