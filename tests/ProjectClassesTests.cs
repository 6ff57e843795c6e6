/*
 * Tests the project editor's grid, its palette entries and the tween library on fixtures built in
 * code. MakeGrid and Block size rects so that block positions match grid cells. DragTo sends a
 * block the pointer events of a touch, and EngineHost.RunFrame advances the engine between steps.
 * The grid tests also clear Workspace.projectChanged, so the later assertion can only pass if the
 * drop set it.
 */
using DigitalRuby.Tween;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class ProjectClassesTests
{
    static RectTransform Rect(string name, Transform parent, Vector2 anchorMin, Vector2 anchorMax, Vector2 sizeDelta)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        rt.anchorMin = anchorMin;
        rt.anchorMax = anchorMax;
        rt.sizeDelta = sizeDelta;
        return rt;
    }

    // A 980 x 788 screen: a 5 x 3 grid of 196 px cells below a delete area.
    static Grid MakeGrid()
    {
        EngineHost.Reset();
        Workspace.projectChanged = false;
        // This is half the size, 490 = 980 / 2 and 394 = 788 / 2, so with the default centred
        // pivot the screen spans (0, 0) to (980, 788).
        var screen = Rect("Screen", null, Vector2.zero, Vector2.zero, new Vector2(980, 788));
        screen.anchoredPosition = new Vector2(490, 394);
        // Stretched anchors with a size delta of -200 leave 980 x 588, which is 5 x 196 by 3 x
        // 196, with 100 px lost at the top and 100 px at the bottom.
        var grid = Rect("Grid", screen, Vector2.zero, Vector2.one, new Vector2(0, -200)).gameObject.AddComponent<Grid>();
        grid.highlight = Rect("Highlight", grid.transform, Vector2.zero, Vector2.zero, Vector2.zero);
        grid.highlight.gameObject.AddComponent<Image>();
        // Moved down by half its 100 px height, the delete area fills the top strip that the grid
        // leaves free.
        var deleteArea = Rect("Delete", screen, new Vector2(0.5f, 1), new Vector2(0.5f, 1), new Vector2(200, 100));
        deleteArea.anchoredPosition = new Vector2(0, -50);
        grid.deleteArea = deleteArea.gameObject;
        grid.playButton = new GameObject("Play");
        return grid;
    }

    static RoboComponent Block(Grid grid, int x, int y)
    {
        var block = Rect("Block", grid.transform, Vector2.one * 0.5f, Vector2.one * 0.5f, new Vector2(196, 196)).gameObject.AddComponent<RoboComponent>();
        block.Set(x, y, false);
        grid.TakeCells(block);
        return block;
    }

    static void DragTo(RoboComponent block, Vector3 target)
    {
        // One event object serves all three calls, so the pointer-up reports the drag's target;
        // the press starts at the block itself.
        var data = new PointerEventData(null) { position = block.transform.position };
        ExecuteEvents.Execute(block.gameObject, data, ExecuteEvents.pointerDownHandler);
        data.position = target;
        ExecuteEvents.Execute(block.gameObject, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(block.gameObject, data, ExecuteEvents.pointerUpHandler);
    }

    [Fact]
    public void BlockDroppedOnTakenCellLandsInNearestFree()
    {
        var grid = MakeGrid();
        var taken = Block(grid, 0, 0);
        var moved = Block(grid, 2, 0);
        EngineHost.RunFrame();

        // Cell (0, 0) is taken, so the block should land in (1, 0), the free cell nearest the
        // drop, and leave (2, 0) free.
        DragTo(moved, taken.transform.position);

        Assert.Equal((1, 0), (moved.x, moved.y));
        Assert.False(grid.IsEmptyForComponent(1, 0, moved));
        Assert.True(grid.IsEmptyForComponent(2, 0, moved));
        Assert.True(Workspace.projectChanged);
        Assert.False(grid.deleteArea.activeSelf);
    }

    [Fact]
    public void BlockDroppedOnDeleteAreaIsGoneAndPaletteEntryBack()
    {
        var grid = MakeGrid();
        var prefabs = new GameObject("Prefabs");
        // Under an inactive parent the prefab stays inactive; it is only the component passed to
        // IsEmptyForComponent once the block is gone.
        prefabs.SetActive(false);
        var prefab = new GameObject("Prefab", typeof(RectTransform)).AddComponent<RoboComponent>();
        prefab.transform.SetParent(prefabs.transform, false);
        var block = Block(grid, 1, 1);
        var entry = new GameObject("Entry", typeof(RectTransform));
        var selectable = entry.AddComponent<Selectable>();
        var creator = entry.AddComponent<ComponentCreator>();
        creator.prefab = prefab;
        creator.icons = new Sprite[0];
        block.creator = creator;
        EngineHost.RunFrame();
        Assert.False(selectable.interactable);

        DragTo(block, grid.deleteArea.transform.position);
        EngineHost.RunFrame();

        // Unity's == makes a destroyed object equal null, so this checks that the drop destroyed
        // the block.
        Assert.True(block == null);
        Assert.True(grid.IsEmptyForComponent(1, 1, prefab));
        Assert.True(selectable.interactable);
        Assert.Equal(1f, entry.GetComponent<CanvasGroup>().alpha);
        Assert.True(Workspace.projectChanged);
    }

    [Fact]
    public void TweenReachesEndAndCompletesOnce()
    {
        EngineHost.Reset();
        float value = 0;
        int completions = 0;
        TweenFactory.Tween("key", 2f, 10f, 0.5f, TweenScaleFunctions.QuadraticEaseInOut, t => value = t.CurrentValue, t => completions++);

        // The test counts on sixty frames outlasting the 0.5 s tween; frames after the end must
        // not move the value off 10 or complete it again.
        for (int i = 0; i < 60; i++)
            EngineHost.RunFrame();

        Assert.Equal(10f, value);
        Assert.Equal(1, completions);
    }

    [Fact]
    public void SecondTweenUnderSameKeyStopsFirst()
    {
        EngineHost.Reset();
        int firstSteps = 0, firstCompletions = 0;
        Vector3 second = Vector3.zero;
        TweenFactory.Tween("key", 0f, 1f, 1f, TweenScaleFunctions.CubicEaseOut, t => firstSteps++, t => firstCompletions++);
        for (int i = 0; i < 10; i++)
            EngineHost.RunFrame();
        int stepsBefore = firstSteps;

        // A second tween under the same key stops the first without calling its completion: its
        // step count freezes at stepsBefore while the second reaches Vector3.one.
        TweenFactory.Tween("key", Vector3.zero, Vector3.one, 0.2f, TweenScaleFunctions.QuarticEaseOut, t => second = t.CurrentValue);
        for (int i = 0; i < 90; i++)
            EngineHost.RunFrame();

        Assert.Equal(stepsBefore, firstSteps);
        Assert.Equal(0, firstCompletions);
        Assert.Equal(Vector3.one, second);
    }
}
