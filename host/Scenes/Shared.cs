// Parts shared by the Start, Map and Level scenes.
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The login / purchase result panel (inactive): one child per state the State setter switches;
    // okBtn and closeBtn close it.
    public static ConnectFacebookPanel ConnectPanel(Transform parent)
    {
        var p = Kit.Add<ConnectFacebookPanel>("ConnectFacebookPanel", parent, false);
        var t = p.transform;
        p.loadingIcon = Kit.Image("loadingIcon", t).gameObject;
        p.titleConnectingTxt = Kit.Text("titleConnectingTxt", t, "Connecting...").gameObject;
        p.titleSuccessTxt = Kit.Text("titleSuccessTxt", t, "Success!").gameObject;
        p.titleFailedTxt = Kit.Text("titleFailedTxt", t, "Failed").gameObject;
        p.descriptionConnectingTxt = Kit.Text("descriptionConnectingTxt", t, "Please wait a moment.").gameObject;
        p.descriptionSuccessTxt = Kit.Text("descriptionSuccessTxt", t, "All done.").gameObject;
        p.descriptionFaildTxt = Kit.Text("descriptionFaildTxt", t, "Something went wrong. Please try again later.").gameObject;
        p.okBtn = Kit.Button("okBtn", t, p, "CloseBtnClick").gameObject;
        p.closeBtn = Kit.Button("closeBtn", t, p, "CloseBtnClick").gameObject;
        return p;
    }

    // The options button ("OptionBtn", a direct child, with pauseIcon and backIcon) and its fold-out menu:
    // optionMenuBtnArr [0] "QuitBtn" (the caller wires or renames it), [1] "MusicIBtn", [2] "SoundBtn".
    public static OptionBtnPanel OptionPanel(Transform parent)
    {
        var p = Kit.Add<OptionBtnPanel>("OptionBtnPanel", parent);
        p.optionBtn = Kit.Button("OptionBtn", p.transform, null, null);
        p.optionBtn.onClick.AddPersistentListener(p, "OptionBtnClick", p.optionBtn);
        p.pauseIcon = Kit.Image("pauseIcon", p.optionBtn.transform).gameObject;
        p.backIcon = Kit.Image("backIcon", p.optionBtn.transform).gameObject;
        p.backIcon.SetActive(false);
        var music = OptionMenuBtn(p, "MusicIBtn");
        var sound = OptionMenuBtn(p, "SoundBtn");
        Kit.Wire(music, p, "MusicBtnClick", music);
        Kit.Wire(sound, p, "SoundBtnClick", sound);
        p.optionMenuBtnArr = new[] { OptionMenuBtn(p, "QuitBtn"), music, sound };
        p.optionMenuBtnArr[0].GetComponent<DOTweenAnimation>().onRewind.AddPersistentListener(p, "OptionBtnMenuFoldAnimComplete");
        return p;
    }

    // One fold-out menu button: inactive and scaled to 0 until the panel restarts its scale tween;
    // an Animator (enabled by the panel), an Image and the child "Image" the mute icon is cloned from.
    public static GameObject OptionMenuBtn(OptionBtnPanel panel, string name)
    {
        var go = Kit.Ui(name, panel.transform, false);
        go.transform.localScale = Vector3.zero;
        Kit.Tween(go, DOTweenAnimation.AnimationType.Scale, Vector3.one, 0.3f);
        go.AddComponent<Image>();
        go.AddComponent<Button>();
        var anim = go.AddComponent<Animator>();
        anim.AddState("Normal");
        anim.enabled = false;
        Kit.Image("Image", go.transform);
        return go;
    }
}
