/*
 * Declares the delegate types the device layer uses. The public ones are event handler signatures
 * that pair a sender with a specific event-args type. The internal and unmarked ones are callbacks
 * that refresh identity bytes and directory listings, clear or add download records, apply
 * configuration bytes and edit a Wi-Fi access point list by position.
 */
using System.Collections.Generic;
using System.IO.Ports;
using Valnenix.System;

namespace Valnenix.digiDevice
{
	public delegate void BatteryLowEventHandler(object sender, BatteryLowEventArgs e);

	public delegate void CardReadProgressEventHandler(object sender, CardReadProgressEventArgs e);

	public delegate void CardReaderConnectionEventHandler(object sender, CardReaderConnectionEventArgs e);

	public delegate void DataEventHandler(object sender, DataEventArgs e);

	public delegate void DeviceChangeEventHandler(object sender, DeviceChangeEventArgs e);

	public delegate void DeviceConnectionEventHandler(object sender, DeviceConnectionEventArgs e);

	public delegate void DirectDownloaderConnectionEventHandler(object sender, DirectDownloaderConnectionEventArgs e);

	public delegate void DownloadCompleteEventHandler(object sender, DownloadCompleteEventArgs e);

	public delegate void DownloadProgressEventHandler(object sender, DownloadProgressEventArgs e);

	public delegate void FileProgressEventHandler(object sender, FileProgressEventArgs e);

	public delegate void FileTransferCompleteEventHandler(object sender, FileTransferCompleteEventArgs e);

	public delegate void FileTransferProgressEventHandler(object sender, FileTransferProgressEventArgs e);

	public delegate void LicenceDongleConnectionEventHandler(object sender, LicenceDongleConnectionEventArgs e);

	public delegate void NetworkedDeviceConnectionEventHandler(object sender, NetworkedDeviceConnectionEventArgs e);

	/// <summary>
	/// Returns the reader's identity as raw bytes.
	/// </summary>
	internal delegate byte[] CardReaderIdentityRefresh();

	internal delegate byte[] DeviceIdentityRefresh();

	/// <summary>
	/// Returns the refreshed directory items and reports a count through requiresArchiving.
	/// </summary>
	internal delegate List<DirectoryListItem> DirectoryListItemsRefresh(out int requiresArchiving);

	delegate void DownloadLogItemsClear();

	delegate void LastDownloadItemsClear();
	/// <summary>
	/// Records one registration together with the time it was last downloaded.
	/// </summary>
	internal delegate void LastDownloadItemsAdd(string registration, TimeReal lastDownload);

	internal delegate void SetConfiguration(byte[] data);

	delegate void WiFiAccessPointsClear();

	delegate void WiFiAccessPointsInsertAt(byte position);

	/// <summary>
	/// Overwrites the access point entry at position with a complete set of Wi-Fi, LAN, server and
	/// proxy settings.
	/// </summary>
	delegate void WiFiAccessPointsReplace(byte position, WiFiConnection wifi, LANConnection lan, ServerConfiguration server, ProxyServer proxy);
}
