/*
 * UI card for one saved project: shows its name, date and preview, and forwards load, rename and
 * delete to ProjectController and Project. Showing and removing are animated by tweening scale and
 * alpha together. Removal also tells the Chaser to drop its target so the neighbouring chasers
 * glide into the gap, and the object is destroyed only when the fade ends.
 */
using UnityEngine;
using UnityEngine.UI;
using DigitalRuby.Tween;
using System.IO;

public class Card : MonoBehaviour
{
	public InputField name;
	public Text date;
	public RawImage preview;
	public GameObject[] modules;
	public RectTransform cross;
	
	ProjectXml xml_;
    public ProjectXml xml
	{
		get { return xml_; }
		set { xml_ = value; }
	}
	
	ProjectController controller;
	CanvasGroup canvasGroup;
	void Awake()
	{
		controller = FindObjectOfType<ProjectController>();
		canvasGroup = GetComponent<CanvasGroup>();
	}
	
	public void SetName(string name)
	{
		this.name.text = name;
	}
	public void SetDate(System.DateTime date)
	{
		// The date label is optional; cards without one skip it.
		if(this.date)
			this.date.text = date.ToString("dd MMMMM yyyy");
	}
	public void SetPreview(Texture preview)
	{
		// A missing preview hides the image instead of showing an empty texture.
		if(preview == null)
			this.preview.gameObject.SetActive(false);
		else
			this.preview.texture = preview;
	}
	
	public void LoadProject()
	{
		controller.LoadProject(xml);
	}
	public void RenameProject()
	{
		name.interactable = true;
		name.Select();
	}
	public void EndRenamingProject()
	{
		// An empty name is rejected by restoring the stored project name, and no rename happens.
		if(name.text.Length == 0)
		{
			name.text = xml.name;
			return;
		}
		Project.Rename(xml, name.text);
	}
	public void DeleteProject()
	{
		File.Delete(xml.path);
		// The preview image is stored beside the project file, under its path with ".png"
		// appended.
		File.Delete(xml.path + ".png");
		ProjectController.RemovePath(xml.path);
		
		Destroy();
	}
	
	public void Destroy()
	{
		GetComponent<Chaser>().DestroyTarget();
		// Scale and alpha go from 1 to 0, and the GameObject is destroyed in the completion
		// callback, after the fade.
		Animate(1f, 0f, () =>
		{
			Destroy(gameObject);
		});
	}
	public void ShowAnimation()
	{
		Animate(0f, 1f);
	}
	void Animate(float start, float end, System.Action action = null)
	{
		// Input is blocked for the 0.2 s tween and restored on completion, so the card cannot be
		// clicked mid-animation.
		canvasGroup.interactable = false;
		TweenFactory.Tween(this, start, end, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
		{
			transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue, t.CurrentValue);
			canvasGroup.alpha = t.CurrentValue;
		}, (t) =>
		{
			canvasGroup.interactable = true;
			if(action != null)
			{
				action();
			}
		});
	}
	
	public void ShowCross(bool show)
	{
		// Starts from the cross's current scale, so toggling during an animation continues from
		// where it is.
		TweenFactory.Tween(this, cross.localScale, show? new Vector3(1f,1f,1f):Vector3.zero, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, (t) =>
		{
			cross.localScale = t.CurrentValue;
		}, null);
	}
}
