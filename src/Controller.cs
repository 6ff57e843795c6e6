/*
 * Drives the main workspace screen. It shows the connection state as text, slides the side menu in
 * and out while scaling the grid to fit, and switches between edit and play modes. Play hides the
 * menu, disables editing on every RoboComponent, enables its controls, then sends run command 1.
 * Stop reverses each step and sends 0. The menu cannot be toggled while playing.
 */
using DigitalRuby.Tween;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Controller : MonoBehaviour
{
    public RectTransform workspace;
    public RectTransform menu;
    public GameObject playButton;
    public GameObject addButton;
    public GameObject addText;
    public GameObject addImage;
    public GameObject stopButton;
    public GameObject noEmptySpaceMessage;

    public GameObject hint;

    public RectTransform grid;

    private bool menuVisible;

    public Text state;

    private bool playing;
    public bool Playing { get { return playing; } }

    void Awake()
    {
        // Sets the label once for the current state, because the event only fires on later
        // changes.
        ChangeState(RoboPlugin.ConnectionState);
        RoboPlugin.ConnectionStateChangedEvent += ChangeState;
    }

    void Start()
    {
        ShowMenu(true);
    }

    void OnDestroy()
    {
        RoboPlugin.ConnectionStateChangedEvent -= ChangeState;
    }

    void OnApplicationFocus(bool focus)
    {
        if (focus)
            RoboInterface.RequestRoboConfiguration();
    }

    void ChangeState(int s)
    {
        switch (s)
        {
            case RoboPlugin.StateDisconnected: state.text = "disconnected"; break;
            case RoboPlugin.StateConnecting: state.text = "connecting"; break;
            case RoboPlugin.StateConnected: state.text = "connected"; break;
        }
    }

    bool once = true;

    public void ShowMenu(bool show)
    {
        // A call that asks for the current visibility does nothing, so no tween restarts. Since
        // menuVisible starts false, the ShowMenu(true) call in Start slides the menu in at
        // startup.
        if (menuVisible == show)
            return;
        menuVisible = show;

        float menuWidth = 300f;
        float newWidth = workspace.rect.width - menuWidth;
        // This is the grid scale that frees 300 units for the menu. For example, a 1200-wide
        // workspace gives 900/1200 = 0.75.
        float scale = newWidth / workspace.rect.width;

        TweenFactory.Tween(this, menuVisible ? 0f : 1f, menuVisible ? 1f : 0f, 0.5f, 
            TweenScaleFunctions.QuadraticEaseInOut, delegate (ITween<float> tween) {
            // A tween value of 1 means the menu is shown: the grid is at the reduced scale and the
            // menu's anchored x is minus its width. A value of 0 gives scale 1 and x 0.
            float value = Mathf.Lerp(1f, scale, tween.CurrentValue);
            grid.localScale = new Vector3(value, value, 1f);
            Vector2 position = menu.anchoredPosition;
            position.x = -menu.rect.width * tween.CurrentValue;
            menu.anchoredPosition = position;
        }, null);
    }

    public void ToggleMenu()
    {
        if (playing)
            return;
        ShowMenu(!menuVisible);
    }

    public void Play()
    {
        if (playing)
            return;
        playing = true;
        ShowMenu(false);

        playButton.SetActive(false);
        stopButton.SetActive(true);

        RoboComponent[] components = FindObjectsOfType<RoboComponent>();
        foreach (RoboComponent component in components)
        {
            component.enabled = false;
            component.EnableControls(true);
        }

        RoboInterface.SetRunCommand(1);
    }

    public void Stop()
    {
        if (!playing)
            return;
        playing = false;
        ShowMenu(true);

        playButton.SetActive(true);
        stopButton.SetActive(false);

        RoboComponent[] components = FindObjectsOfType<RoboComponent>();
        foreach (RoboComponent component in components)
        {
            component.enabled = true;
            component.EnableControls(false);
        }

        RoboInterface.SetRunCommand(0);
    }

    public void ConnectionScreen()
    {
        SceneManager.LoadScene("connection");
    }

    public void UpdateProcess()
    {
        RoboInterface.FirmwareUpdate(true, true);
    }

    public void MountUserPartition(bool on)
    {
        RoboInterface.MountUSB(on);
    }
}
