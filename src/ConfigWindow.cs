/*
 * Slide-up settings panel with buttons for a firmware update and for mounting USB. Show ignores
 * repeat requests for the state it already has, toggles the tap-to-hide overlay and tweens the
 * panel's anchored y over half a second between 0 and its own height.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.UI;

public class ConfigWindow : MonoBehaviour
{
	public GameObject tapToHide;
	public Image usb;

	private RectTransform rectTransform;
	private bool visible;
	private bool mount;

	private void Start()
	{
		rectTransform = GetComponent<RectTransform>();
	}

	public void Show(bool visible)
	{
		if (this.visible == visible)
			return;

		this.visible = visible;

		tapToHide.SetActive(visible);

		// The tween starts from the current y, so reversing mid-slide carries on from where it is.
		TweenFactory.Tween(rectTransform, rectTransform.anchoredPosition.y, visible ? rectTransform.rect.height : 0, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, t =>
		{
			var pos = rectTransform.anchoredPosition;
			pos.y = t.CurrentValue;
			rectTransform.anchoredPosition = pos;
		});
	}

	public void UpdateCommand()
	{
		RoboInterface.FirmwareUpdate(true, true);
	}

	public void ToggleMountCommand()
	{
		// Mount state lives only here; the USB icon shows green while mounted.
		mount = !mount;
		usb.color = mount ? Color.green : Color.gray;
		RoboInterface.MountUSB(mount);
	}

	public void BugReport()
	{
		FindObjectOfType<BugReport>().Report();
	}
}
