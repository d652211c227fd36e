// Parts shared by the Start, Map and Level scenes (owner: the Start scene's builder).
using UnityEngine;

public static partial class Scenes
{
    public static ConnectFacebookPanel ConnectPanel(Transform parent) { return Kit.Fill(Kit.Add<ConnectFacebookPanel>("ConnectFacebookPanel", parent, false)); }
    public static OptionBtnPanel OptionPanel(Transform parent) { return Kit.Fill(Kit.Add<OptionBtnPanel>("OptionBtnPanel", parent)); }
}
