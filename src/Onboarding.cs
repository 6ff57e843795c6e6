/*
 * Runs a three-screen onboarding sequence. It fades in the listed UI graphics one after another,
 * changes the text each time NextState advances the state, and loads scene index 1 after the last
 * screen. The second screen starts a looping swap animation on the panel, and the third screen
 * stops it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using DigitalRuby.Tween;

public class Onboarding : MonoBehaviour
{
    public Animator panelAnimator;
    public Animator canvasAnimator;

    // UI components
    public Text title;
    public Text subtitle;
    public Image nextButton;
    public Sprite letsGo;

    public GameObject[] dots;

    public Graphic[] components;

    bool swapping;
    int state;

    void Start()
    {
        SetState(0);
        StartAnimation();
    }
    void StartAnimation()
    {
        // Every graphic starts fully transparent so the chained fade-in can reveal them in array
        // order.
        foreach(Graphic component in components)
        {
            Color color = component.color;
            color.a = 0;
            component.color = color;
        }
        ShowAnimation(0);
    }
    void ShowAnimation(int component)
    {
        if (component >= components.Length) return;
        // Each fade lasts 0.2 s and its completion callback starts the next index, so four
        // components take about 0.8 s in all. The bound check above ends the chain.
        TweenFactory.Tween(null, 0, 1, 0.2f, TweenScaleFunctions.QuadraticEaseInOut, t => {
            Color c = components[component].color;
            c.a = t.CurrentValue;
            components[component].color = c;
        }, t => {
            ShowAnimation(component + 1);
        });
    }

    IEnumerator SwapAnimation()
    {
        swapping = true;
        // Fires "swap" once per second until SetState(2) clears the flag. The loop only sees the
        // change after its current one-second wait.
        while (swapping)
        {
            panelAnimator.SetTrigger("swap");
            yield return new WaitForSeconds(1);
        }
        yield return null;
    }

    public void NextState()
    {
        SetState(state + 1);
    }

    void SetState(int state)
    {
        this.state = state;
        for (int i = 0; i < dots.Length; i++)
        {
            // Only the dot whose index equals the state is active, so a state past the last dot
            // shows none.
            dots[i].SetActive(state == i);
        }

        switch (state)
        {
            case 0:
            title.text = "CREATE YOUR OWN CONTROL PANEL";
            subtitle.text = "Add the modules you want to control.";
            break;
            case 1:
            title.text = "PLACE THE MODULES IN YOUR WAY";
            subtitle.text = "Build different controls for different robots.\nYou control is as unique as you want it to be.";
            StartCoroutine(SwapAnimation());
            break;
            case 2:
            title.text = "PRESS PLAY AND TAKE OFF";
            subtitle.text = "When you are ready press play\nand impress your friend with some cool tricks.";
            nextButton.sprite = letsGo;
            swapping = false;
            canvasAnimator.SetTrigger("scale");
            break;
            case 3:
            LetsGo();
            break;
        }
    }

    public void LetsGo()
    {
        SceneManager.LoadScene(1);
    }
}
