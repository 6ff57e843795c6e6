/*
 * Builds the first scene in code under one canvas: a background with a pattern, the splash with
 * its logo, store label and full-screen tap area, an FPS label, and the onboarding laid over the
 * splash. The onboarding's Next and Skip buttons call into its Onboarding component, which is also
 * given the panel's Animator and the canvas's own, and FirstLaunch is handed the onboarding
 * object.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Build index 0: the splash, the onboarding steps shown on the first launch only, and a few widgets.
public static class SplashScene
{
    public static void Build()
    {
        var canvas = Kit.Canvas();
        canvas.AddComponent<Animator>();
        canvas.AddComponent<FontChanger>();

        var background = Kit.Fill(canvas, "Background");
        Kit.Image(background);
        Kit.Image(background, "Pattern", 400, 400).gameObject.AddComponent<PatternBackground>();

        // The splash: a tap anywhere goes on to my_robot.
        var splash = Kit.Fill(canvas, "Splash");
        var screen = splash.AddComponent<SplashScreen>();
        Kit.Image(splash, "Logo", 300, 300);
        var tapArea = Kit.Fill(splash, "TapArea");
        tapArea.AddComponent<EmptyGraphic>();
        var tap = tapArea.AddComponent<TapTrigger>();
        tap.onTap.AddListener(screen.Load);

        var store = Kit.Text(splash, "Store", "App Store");
        // The label keeps App Store unless PlatformSpecific invokes its action, which rewrites it
        // to Google Play.
        var platform = store.gameObject.AddComponent<PlatformSpecific>();
        platform.android = true;
        platform.action.AddListener(() => store.text = "Google Play");

        Kit.Text(canvas, "FPS").gameObject.AddComponent<FPS>();

        // Onboarding, on top of the splash.
        var onboarding = Kit.Fill(canvas, "Onboarding");
        var ob = onboarding.AddComponent<Onboarding>();
        var panel = Kit.Obj(onboarding, "Panel", 600, 400);
        ob.panelAnimator = panel.AddComponent<Animator>();
        panel.AddComponent<AnimatorReset>();
        ob.canvasAnimator = canvas.GetComponent<Animator>();
        ob.title = Kit.Text(onboarding, "Title");
        ob.subtitle = Kit.Text(onboarding, "Subtitle");
        var small = ob.subtitle.gameObject.AddComponent<SmallScreenLayout>();
        small.hideOnSmall = true;
        var next = Kit.Button(onboarding, "Next", ob.NextState, "NEXT");
        ob.nextButton = next.GetComponent<Image>();
        ob.letsGo = Kit.Named("letsGo");
        Kit.Button(onboarding, "Skip", ob.LetsGo, "SKIP");
        var dots = Kit.Obj(onboarding, "Dots", 100, 20);
        ob.dots = new GameObject[3];
        for (int i = 0; i < 3; i++)
            ob.dots[i] = Kit.Image(dots, "Dot" + i, 10, 10).gameObject;
        // Built after nextButton is assigned, because the array takes the values the fields hold
        // at this point.
        ob.components = new Graphic[] { ob.title, ob.subtitle, ob.nextButton };

        var scaler = canvas.AddComponent<DeviceScaler>();
        scaler.transformsToScale = new Transform[] { panel.transform };

        var first = Kit.Obj(canvas, "FirstLaunch").AddComponent<FirstLaunch>();
        first.killIfNotFirstTime = new GameObject[] { onboarding };

        // Switched on last so the components added above wake with every field already set; Unity
        // runs no Awake or OnEnable on an inactive object.
        canvas.SetActive(true);
    }
}
