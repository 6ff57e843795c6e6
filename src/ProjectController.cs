/*
 * Builds the project browser. It sizes the card grid from this panel's rect and creates one card
 * per saved project, with its name, date and optional preview. Its buttons set Project.current and
 * WorkshopSelector.current and then load the "test" scene. A static list of paths survives scene
 * reloads, so cards for projects added since the last build can animate in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class ProjectController : MonoBehaviour
{
    public GameObject cardLargePrefab;
    public GameObject cardSmallPrefab;
    GameObject cardPrefab;

    public GridLayoutGroup container;

    /// <summary>
    /// Being static, this list survives scene changes; it is null only on the first Start of the
    /// app session.
    /// </summary>
    static List<string> paths;
    public static void RemovePath(string path)
    {
        paths.Remove(path);
    }

    void Start()
    {
        cardPrefab = cardLargePrefab;

        RectTransform rect = GetComponent<RectTransform>();
        if (DeviceScaler.SmallScreen)
        {
            // Cells are 31.5% of the panel's width and height on small screens, and 27.3%
            // otherwise.
            container.cellSize = new Vector2(rect.rect.width * 0.315f, rect.rect.height * 0.315f);
        }
        else
        {
            container.cellSize = new Vector2(rect.rect.width * 0.273f, rect.rect.height * 0.273f);
        }
        Application.targetFrameRate = 60;
        List<ProjectXml> list = Project.Load();

        bool first = false;
        if (paths == null)
        {
            paths = new List<string>();
            first = true;
        }

        foreach (ProjectXml xml in list)
        {
            try
            {
                GameObject cardObject = Instantiate(cardPrefab);
                cardObject.transform.SetParent(container.transform, false);
                Card card = cardObject.GetComponentInChildren<Card>();
                Texture texture = null;
                Debug.Log(xml.path);
                // A preview sits next to its project file with .png appended to the name, for
                // example Robot.xml.png.
                if (File.Exists(xml.path + ".png"))
                {
                    byte[] data = File.ReadAllBytes(xml.path + ".png");
                    // LoadImage resizes the 0×0 texture to the size of the decoded image.
                    Texture2D texture2D = new Texture2D(0, 0, TextureFormat.RGB24, false);
                    texture2D.LoadImage(data);
                    texture = texture2D;
                }
                card.SetName(xml.name);
                card.SetDate(xml.date);
                card.SetPreview(texture);
                card.xml = xml;
                // On the first build every path is recorded without animation. Later builds
                // animate only the cards whose path has not been seen before.
                if (first)
                {
                    paths.Add(xml.path);
                }
                else if (!paths.Contains(xml.path))
                {
                    card.ShowAnimation();
                    paths.Add(xml.path);
                }
            }
            catch (Exception e)
            {
                // A card that fails is logged and skipped, and the remaining cards still load.
                Debug.Log("ProjectController Start exception: " + e.Message);
            }
        }
    }

    public void NewProject()
    {
        LoadProject(null);
    }

    public void LoadProject(ProjectXml xml)
    {
        Project.current = xml;
        WorkshopSelector.current = -1;
        SceneManager.LoadScene("test");
    }

    public void LoadTutorial(int index)
    {
        Project.current = null;
        WorkshopSelector.current = -1;
        SceneManager.LoadScene("test");
    }

    public void LoadWorkshop(int index)
    {
        Project.current = null;
        WorkshopSelector.current = index;
        SceneManager.LoadScene("test");
    }
}
