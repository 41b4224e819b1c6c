using System;
using System.Linq;
using HarmonyLib;
using MultiCraft;
using MultiCraftForSeneaLUI;
using SeneaLUI.Core;
using SeneaLUI.Inv;
using UnityEngine;
using Xunit;

// Harmony patches are global: one host at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests : IDisposable
{
    private readonly Host _host = new();

    public void Dispose() => UnityEngine.Object.Destroy(_host.Mods);

    // Runs the commands and returns the status after the last.
    private string Run(params string[] commands) => commands.Aggregate("", (_, command) => _host.Do(command));

    private int Amount(params string[] commands)
    {
        Run(commands);
        return _host.Gui.m_multiCraftAmount;
    }

    private bool StepperShown => _host.Stepper && _host.Stepper.gameObject.activeSelf;

    [Fact]
    public void LoadingAppliesTheSetThatFitsTheWindowAndDestroyingRemovesIt()
    {
        string[] Patched() => Harmony.GetAllPatchedMethods()
            .Where(method => Harmony.GetPatchInfo(method).Owners.Contains(Plugin.Guid))
            .Select(method => $"{method.DeclaringType.Name}.{method.Name}").OrderBy(name => name).ToArray();

#if NATIVE_STEPPER
        Assert.Equal(new[] { "CraftView.PadTick", "InventoryGui.UpdateRecipe", "Pad.Dir" }, Patched());
#else
        Assert.Equal(new[]
        {
            "CraftView.BuildDetail", "CraftView.PadTick", "CraftView.Tick", "CraftView.TickDetail", "HintBar.Build",
            "HintBar.BuildPadCraft", "InventoryGui.OnCraftPressed", "InventoryGui.UpdateRecipe", "Pad.Dir",
        }, Patched());
#endif
        UnityEngine.Object.Destroy(_host.Plugin);
        Assert.Empty(Patched());
    }
#if NATIVE_STEPPER

    [Fact]
    public void AmountChosenOnTheWindowsStepperSurvivesMultiCraft()
    {
        Assert.Equal(3, Amount("open", "plus", "plus", "open"));
    }

    [Fact]
    public void DPadStepsTheWindowsStepperOnceItHasFocus()
    {
        Assert.Equal(1, Amount("open", "pad right"));
        Assert.Equal(1, _host.View._focus);
        Assert.Equal(2, Amount("pad right"));
        Assert.Equal(1, _host.View._focus);

        _host.Gui.m_craftButton.Press();
        Assert.Equal(2, Amount("pad right"));
    }
#else

    [Fact]
    public void StepperShowsOnTheCraftRowAndHidesWithTheWidthGivenBack()
    {
        var view = _host.View;
        Assert.Contains("stepper 1 (minus off, plus on)", _host.Do("open"));
        Assert.Equal(view._detailW - 134f, view._button.Root.sizeDelta.x);
        Assert.Equal(view._detailX + view._detailW - 120f, _host.Stepper.anchoredPosition.x);
        Assert.Equal(view._button.Root.anchoredPosition.y, _host.Stepper.anchoredPosition.y);
        var multiHost = view._panel.Find("detail").Find("multi_host").gameObject;
        multiHost.SetActive(true);
        _host.Do("open");
        Assert.False(multiHost.activeSelf);

        _host.Do("close");
        Assert.False(StepperShown);
        Assert.Equal(view._detailW, view._button.Root.sizeDelta.x);
    }

    [Fact]
    public void StepperButtonsStepByOneByTheBulkStepOrToTheEndsAnd99WithoutRequirements()
    {
        _host.Do("have 30");
        Assert.Equal(2, Amount("open", "plus"));
        Assert.Equal(12, Amount("shift plus"));
        Assert.Equal(15, Amount("ctrl plus"));
        Assert.Equal(14, Amount("minus"));
        Assert.Equal(4, Amount("shift minus"));
        Assert.Equal(1, Amount("ctrl minus"));

        _host.Recipe.m_resources.Clear();
        Assert.Equal(99, Amount("ctrl plus"));
    }

    [Fact]
    public void DPadStepsTheAmountInsteadOfMovingFocus()
    {
        Assert.Equal(2, Amount("open", "pad right"));
        Assert.Equal(0, _host.View._focus);
    }

    [Fact]
    public void CraftMakesTheChosenAmountInOnePress()
    {
        _host.Do("have 10");
        Assert.Equal(3, Amount("open", "plus", "plus", "shift open"));
        Assert.Contains("label 'Craft x3'", _host.Do("open"));
        Assert.Contains("craft button off width 166 label 'Craft x3' | focus 0 | held Wood 4, Feathers 7 | made 3",
            _host.Do("craft"));
    }

    [Fact]
    public void HintBarDropsTheCraftHintAndClosesTheGap()
    {
        _host.Do("open");
        foreach (Action build in new Action[] { _host.Hints.Build, _host.Hints.BuildPadCraft })
        {
            build();
            var items = _host.Hints._items;
            Assert.False(items[1].Root.gameObject.activeSelf);
            Assert.Equal(items[0].Width + 22f, items[2].Root.anchoredPosition.x);
            Assert.Equal(items.Sum(item => item.Width + 22f) - items[1].Width - 44f, _host.Hints._root.sizeDelta.x);
        }
    }

    [Fact]
    public void StepperHidesForAnUpgradeAGhostRecipeOrAnotherTab()
    {
        _host.Do("upgrade");
        _host.Do("open");
        Assert.False(StepperShown);
        _host.Do("upgrade");
        Assert.True(StepperShown);

        _host.View._dGhost = true;
        _host.Do("open");
        Assert.False(StepperShown);

        _host.View._dGhost = false;
        _host.View._tab = false;
        _host.Do("open");
        Assert.False(StepperShown);
    }

    [Fact]
    public void StepperIsBuiltAgainForANewViewOrATornDownPanel()
    {
        _host.Do("open");
        UnityEngine.Object.Destroy(_host.View._panel.gameObject);
        _host.View._panel = Ui.TL(null, "craft_panel", 0f, 0f, 340f, 400f);
        _host.Do("open");
        Assert.True(StepperShown);

        var view = new CraftView(_host.Gui);
        view.Tick(true);
        Assert.True(view._panel.Find("multicraft_amount").gameObject.activeSelf);
    }

    [Fact]
    public void StepperButtonsDimAtTheEndsAndWhileCrafting()
    {
        Assert.Contains("stepper 3 (minus on, plus off)", Run("have 6", "open", "plus", "plus"));
        Assert.Contains("stepper 2 (minus on, plus on)", _host.Do("minus"));
        _host.Gui.m_craftButton.Press();
        Assert.Contains("stepper 2 (minus off, plus off)", _host.Do("open"));
        Assert.Equal(2, Amount("minus"));
    }

    [Fact]
    public void DPadMovesFocusWithGamepadInputOffDuringACraftOrOutsidePadTick()
    {
        _host.Do("open");
        Pad.Pressed.Add("JoyDPadRight");
        Assert.Equal(1, Pad.Dir().x);
        Pad.Pressed.Clear();

        _host.Gui.m_craftButton.Press();
        _host.Do("pad right");
        Assert.Equal(1, _host.View._focus);

        MultiCraftPlugin.EnableGamepadInput.Value = false;
        Run("open", "pad left");
        Assert.Equal(0, _host.View._focus);
        Assert.Equal(1, MultiCraft_Logic.instance.CurrentCraftAmount);
    }

    [Fact]
    public void CraftButtonNeedsTheWholeBatchSaveForUpgradesTheCheatAndTheNoCostKey()
    {
        _host.Do("have 10");
        Assert.Equal(3, Amount("open", "plus", "plus"));
        Assert.Contains("craft button off", _host.Do("have 4"));
        Assert.Contains("craft button on", _host.Do("upgrade"));
        Assert.Contains("craft button off", _host.Do("upgrade"));

        _host.Player.m_noCostCheat = true;
        Assert.Contains("craft button on", _host.Do("open"));
        _host.Player.m_noCostCheat = false;
        ZoneSystem.instance.m_globalKeys.Add(GlobalKeys.NoCraftCost);
        Assert.Contains("craft button on", _host.Do("open"));
    }

    [Fact]
    public void CraftKeepsTheAmountPressedWhileTheTimerRuns()
    {
        _host.Do("have 10");
        Assert.Equal(3, Amount("open", "plus", "plus"));
        _host.Gui.m_craftButton.Press();
        MultiCraft_Logic.instance.SetCraftAmount(1);
        Assert.Contains("made 3", Run("open", "open"));
    }

    [Fact]
    public void HintBarIsLeftAloneWhileSeneaLUIIsInactive()
    {
        SeneaLUI.Plugin.Active = false;
        _host.Hints.Build();
        Assert.All(_host.Hints._items, item => Assert.True(item.Root.gameObject.activeSelf));
    }
#endif
}
