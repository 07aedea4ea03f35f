// The "Welcome" scene: profile header, quality notice, leaderboard, the Play button and the
// turntable that shows the current truck and trailer.
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.PostProcessing;

public static partial class Scenes
{
    static void BuildWelcome()
    {
        roots.Clear();
        // WelcomeInit parents the truck and trailer here; RenderCam draws them into the RenderTexture.
        var bg = Root("Bg");
        Obj(bg, "RenderCam", typeof(Camera));

        var ui = Root("UI", true);
        Txt(ui, "Header/Profile/Name");
        Txt(ui, "Header/Profile/LvlVal");
        Add<RawImage>(ui, "Header/Profile/Image/Mask/Img");

        // Shown by WelcomeInit.SetQuality; its "Bg" must stay inactive so GameObject.Find("Bg") finds the turntable.
        var quality = Obj(ui, "Quality");
        foreach (var q in new[] { "Low", "Medium", "High" })
            Off(Obj(ui, "Quality/Bg/" + q + "/Green"));
        Txt(ui, "Quality/Bg/Text");
        Btn(ui, "Quality/Bg/Ok", () => quality.SetActive(false));
        Off(quality);

        Off(Obj(ui, "LeaderBoard/Loading"));
        Off(Obj(ui, "LeaderBoard/Error"));
        // Row template of the leaderboard (kept by name when the list is cleared).
        var user = Obj(ui, "LeaderBoard/Users/User", typeof(Image));
        Add<RectTransform>(ui, "LeaderBoard/Users").sizeDelta = new Vector2(450, 490); // 7 rows of 60 px under a 70 px gap
        Add<RawImage>(user.transform, "Img");
        foreach (var p in new[] { "Rank/Text", "Distance", "UserName" })
            Txt(user.transform, p);
        Off(user);

        Btn(ui, "Play", () => SceneManager.LoadScene(Game));
        Txt(ui, "Play/Text", "Play");

        var cam = Root("Main Camera").gameObject;
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>();
        cam.AddComponent<eageramoeba.DeviceRating.DeviceRating>();
        cam.AddComponent<PostProcessingBehaviour>().profile = new PostProcessingProfile();
        var wi = cam.AddComponent<WelcomeInit>();
        wi.spin = new RuntimeAnimatorController();
        wi.rt = new RenderTexture(960, 420, 24);
        wi.user = user;
        wi.selected = new Sprite();
        var me = Add<Toggle>(ui, "LeaderBoard/Show/Me");
        me.isOn = true;
        me.onValueChanged.AddListener(_ => wi.ChangeLeaderBoard("Me"));
    }
}
