/*
 * Data source of USB scan info entries with an empty Init, so it holds only items added through
 * the base list methods.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "WiFis.Asset", menuName = "Studio/Sources/Wifi data", order = 2)]
public class StudioWiFiData : Jalvorix.Smartsuit.Studio.StudioDataSource<Jalvorix.Smartsuit.Usb.HubConfiguration.USB_scan_info_t>
{
	public override void Init()
	{
	}
}
