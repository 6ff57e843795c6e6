/*
 * Colors a target Graphic with on or off whenever the sibling Toggle changes value. On enable, it
 * also hides the toggle's own target graphic while the toggle is on.
 */
using UnityEngine;

namespace UnityEngine.UI
{
	[ExecuteInEditMode]
	public class ToggleGraphicColor : MonoBehaviour
	{
		public Graphic target;
		public Color off;
		public Color on;
		
		private Toggle _toggle;
		
		/// <summary>
		/// Looks up the Toggle lazily on first use, so Awake and OnEnable can both reach it in
		/// either order.
		/// </summary>
		private Toggle toggle { get { return _toggle ?? (_toggle = GetComponent<Toggle>()); } }

		private void Awake()
		{
			toggle.onValueChanged.AddListener(OnTargetToggleValueChanged);
		}

		private void OnEnable()
		{
			toggle.targetGraphic.enabled = !toggle.isOn;	
		}

		private void OnTargetToggleValueChanged(bool on)
		{
			target.color = on ? this.on : this.off;
		}
	}	
}
