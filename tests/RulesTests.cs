/*
 * Tests the rules of stage 1's managers, reached through the Player's BaseGameManager: selected
 * items and their session flags, the event registry, the reference group, the ring of locations,
 * stacked close-ups, and the text window's typing and speaker. Each test except the pad test calls
 * Start first. xUnit makes a new instance for each test, so output and player are fresh every
 * time. The pad test instead resets the engine and loads a separate "Pads" scene of stone-input
 * pads, then finds them by root name.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.StoneInput;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the stages rest on, in the game's own managers as stage 1 joins them.
    /// </summary>
    public class RulesTests
    {
        private readonly StringWriter output = new StringWriter();
        private Player player;
        private BaseGameManager Manager { get { return player.Manager; } }

        /// <summary>
        /// Not a Unity message: a helper each test calls to build the stage 1 player.
        /// </summary>
        private void Start() { player = new Player(1, output); }

        [Fact]
        public void ItemSelectionDrivesTheSessionFlags()
        {
            Start();
            var items = Manager.GetItem;
            // A true third argument selects the item and sets its session flag; false only adds
            // the item.
            items.ItemGet("a", "A(アイテム)", true);
            items.ItemGet("b", "B(アイテム)", false);
            Assert.True(Session.GetBoolean("A(アイテム)"));
            Assert.False(Session.GetBoolean("B(アイテム)"));

            // Selecting B clears A's flag, so at most one item's flag is true here.
            player.Run("item B(アイテム)");
            Assert.False(Session.GetBoolean("A(アイテム)"));
            Assert.True(Session.GetBoolean("B(アイテム)"));

            // ItemUsedToFrame clears the flag but keeps the item in ItemTags. ItemUsed removes A
            // outright, leaving only B.
            items.ItemUsedToFrame("B(アイテム)");
            Assert.False(Session.GetBoolean("B(アイテム)"));
            Assert.Contains("B(アイテム)", items.ItemTags);

            items.ItemUsed("A(アイテム)");
            Assert.Equal(new[] { "B(アイテム)" }, items.ItemTags);
        }

        [Fact]
        public void TappingTheSelectedItemOpensItsCloseUp()
        {
            Start();
            player.Run("tap ジェム");
            player.Run("close");
            // The item command on the gem opens the close-up named after the item.
            player.Run("item ジェム(アイテム)");
            Assert.Equal("ジェム(アイテム)", Manager.GetUpScreen.GetUpName);
        }

        [Fact]
        public void SetEventReplacesTheHandlerForAName()
        {
            Start();
            var calls = new List<string>();
            Manager.GetCommonMethod.SetEvent("ジェム", () => calls.Add("first"));
            // The second SetEvent replaces the first rather than adding to it, so CallEvent runs
            // only "second".
            Manager.GetCommonMethod.SetEvent("ジェム", () => calls.Add("second"));
            Manager.GetCommonMethod.CallEvent("ジェム");
            Assert.Equal(new[] { "second" }, calls);
        }

        [Fact]
        public void ReferenceGroupInitReachesInactiveReferences()
        {
            Start();
            var hidden = new GameObject("隠れた壁");
            hidden.SetActive(false);
            hidden.transform.SetParent(Manager.transform);
            hidden.AddComponent<Wall>();
            var group = Manager.GetComponent<ObjReferenceGroup>();
            // Init must find references on inactive objects too; the new wall object is inactive,
            // and GetReference<Wall> still returns it.
            group.Init(Manager);
            Assert.NotNull(group.GetReference<Wall>());
            Assert.NotNull(group.GetReference<Mural>());
            Manager.GetCommonMethod.CallEvent(CommonObjNames.WALL);
            // The wall event's text appears only after a short wait, so the check follows a
            // 0.1-second wait.
            player.Run("wait 0.1");
            Assert.Contains("text: 荒野に立つ古い石の壁だ。", output.ToString());
        }

        [Fact]
        public void ArrowsStepThroughTheLocationsInARing()
        {
            Start();
            player.Run("left");
            Assert.Equal("街", Manager.GetBgObj.GetBgName);
            // Left from the start gives 街. Seven rights lead back to 街, and since the ring has
            // more than one place, it holds seven locations.
            for (int i = 0; i < 7; i++) player.Run("right");
            Assert.Equal("街", Manager.GetBgObj.GetBgName);
            // ActiveStage jumps to a place outside the ring by name and hides the 浮島 child.
            Manager.GetBgObj.ActiveStage("空き家", "空き家");
            Assert.Equal("空き家", Manager.GetBgObj.GetBgName);
            Assert.False(Manager.GetBgObj.transform.Find("浮島").gameObject.activeSelf);
        }

        [Fact]
        public void CloseUpsStackAndRunTheirEvents()
        {
            Start();
            var up = Manager.GetUpScreen;
            var log = new List<string>();
            up.GetUpObj("壁画").AddShowEvent(() => log.Add("show 壁画"));
            up.GetUpObj("壁画").AddCloseEvent(() => log.Add("close 壁画"));
            up.GetUpObj("ジェム(アイテム)").SetShowEvent(() => log.Add("show ジェム"));
            up.GetUpObj("ジェム(アイテム)").AddCloseEvent(() => log.Add("close ジェム"));

            up.Show("壁画");
            up.Show("ジェム(アイテム)");
            up.Close();
            Assert.Equal("壁画", up.GetUpName);
            up.NoEventShow("ジェム(アイテム)");
            up.AllClose();
            Assert.False(up.IsUp);
            // Trace: 壁画 shows; the gem shows through its SetShowEvent; Close closes only the top
            // (the gem), leaving 壁画; NoEventShow raises the gem with no show event; AllClose
            // closes the gem, then 壁画.
            Assert.Equal(new[] { "show 壁画", "show ジェム", "close ジェム", "close ジェム", "close 壁画" }, log);

            up.Show("壁画");
            up.Show("ジェム(アイテム)");
            // Removing the lower close-up and closing the top one leaves nothing up.
            up.RemoveUpObj("壁画");
            up.Close();
            Assert.False(up.IsUp);
            up.Show("壁画");
            up.Show("ジェム(アイテム)");
            // Removing the top close-up makes 壁画 the top again and keeps it active.
            up.RemoveUpObj("ジェム(アイテム)");
            Assert.Equal("壁画", up.GetUpName);
            Assert.True(up.GetUpObj("壁画").gameObject.activeSelf);
        }

        [Fact]
        public void TextWindowTypesSkipsAndSendsLine()
        {
            Start();
            var window = Manager.GetUIManager.GetTextWindow;
            var asset = window.GetComponent<TextDataAsset>();
            // The private sendspeed is set to 0.1 so that typing is slow enough for ten frames to
            // show only a part of the line, between 1 and 4 characters.
            typeof(TextDataAsset).GetField("sendspeed", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(asset, 0.1f);
            var label = window.GetComponentInChildren<UI.UITextWindowLabel>(true);

            Manager.TextWindowShow("ステージ6", "開始イベント");
            for (int i = 0; i < 10; i++) Engine.Frame();
            var typed = label.Label;
            Assert.True(typed.Length > 0 && typed.Length < 5);

            // The first send finishes typing the line, and the window then waits. The second send
            // moves to another line, and the third closes the window.
            player.Run("send");
            Assert.True(window.IsWait);
            var first = label.Label;
            Assert.True(first.Length > 5);
            player.Run("send");
            Assert.NotEqual(first, label.Label);
            player.Run("send");
            Assert.False(window.IsActive);
        }

        [Fact]
        public void TextWindowShowsTheSpeakerOfALine()
        {
            Start();
            var window = Manager.GetUIManager.GetTextWindow;
            var plate = window.GetComponentInChildren<UI.UITextWindowNamePlate>(true);
            var image = window.transform.Find("Body/Chara/Left/Image").GetComponent<UI2DSprite>();
            var face = image.transform.Find("Face").GetComponent<UI2DSprite>();

            Manager.TextWindowShow("ステージ6", "開始イベント");
            // Three frames let the name plate and the speaker's images appear.
            Frames(3);
            Assert.True(plate.IsActive);
            Assert.Equal("主人公", plate.Label);
            Assert.True(image.gameObject.activeSelf && face.gameObject.activeInHierarchy);
            Assert.Equal("主人公", image.sprite2D.name);
            Assert.Equal("通常", face.sprite2D.name);

            player.Run("send");
            // The next line has no speaker, so the plate and both images are off.
            Assert.False(plate.IsActive);
            Assert.False(image.gameObject.activeSelf || face.gameObject.activeInHierarchy);

            // Showing the event again brings the plate back; the hidden state from the last line
            // does not stick.
            Manager.TextWindowShow("ステージ6", "開始イベント");
            Frames(3);
            Assert.True(plate.IsActive);
        }

        private static void Pads()
        {
            Engine.Reset();
            // Build index 1 and a SceneList built from "01". Engine.Reset first, so no stage 1
            // objects remain alongside the pads.
            SceneManager.AddToBuild("Pads", 1, () => new SceneList("01").Build("Pads"));
            SceneManager.LoadScene("Pads");
            Engine.Frame();
        }

        private static T Pad<T>(string name) where T : Component
        {
            // Pads are found as root objects of the "Pads" scene by name.
            return SceneManager.GetSceneByName("Pads").GetRootGameObjects().First(r => r.name == name).GetComponent<T>();
        }

        private static UpStoneButton Key(Component pad, string name)
        {
            return pad.transform.Find(name).GetComponent<UpStoneButton>();
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++) Engine.Frame();
        }

        [Fact]
        public void StonePadsSendTheirListsToTheCheck()
        {
            Pads();
            var sent = new Dictionary<string, string>();
            var add = Pad<UpStoneInputButton>("Add");
            add.Init(keys => sent["Add"] = string.Join(" ", keys));
            // Ten frames follow each key so that every press finishes. The Add pad keeps repeats
            // and sends nothing until OnOK; then it sends "1 2 1".
            foreach (var key in new[] { "1", "2", "1" }) { add.OnKeyDown(Key(add, key)); Frames(10); }
            Assert.False(sent.ContainsKey("Add"));
            add.OnOK(Key(add, "2"));
            Assert.Equal("1 2 1", sent["Add"]);

            var once = Pad<UpStoneInputButton>("Once");
            once.Init(keys => sent["Once"] = string.Join(" ", keys));
            foreach (var key in new[] { "2", "2", "1" }) { once.OnKeyDown(Key(once, key)); Frames(10); }
            // The Once pad does not add a key twice: 2, 2, 1 gives "2 1", and it sends with no OK
            // press.
            Assert.Equal("2 1", sent["Once"]);

            var toggle = Pad<UpStoneInputSwitch>("Switch");
            toggle.Init(keys => sent["Switch"] = string.Join(" ", keys));
            foreach (var key in new[] { "2", "1", "2" }) { toggle.OnKeyDown(Key(toggle, key)); Frames(10); }
            // Each key toggles its own state: key 1 once gives 01, and key 2 twice is back at 00.
            // The states are listed by key.
            Assert.Equal("01 00", sent["Switch"]);

            var color = Pad<UpStoneInputColor>("Color");
            color.Init(keys => sent["Color"] = string.Join(" ", keys));
            foreach (var key in new[] { "2", "2" }) { color.OnKeyDown(Key(color, key)); Frames(10); }
            // Each press moves a key one color further: key 2 pressed twice reaches 02, while key
            // 1 stays at 00. Key 2's "n" sprite is then tinted with a blue channel of 1.
            Assert.Equal("00 02", sent["Color"]);
            Assert.Equal(new Color(0, 0, 1).b, color.transform.Find("2/n").GetComponent<SpriteRenderer>().color.b);

            var sprite = Pad<UpStoneInputSprite>("Sprite");
            sprite.Init(keys => sent["Sprite"] = string.Join(" ", keys));
            sprite.OnKeyDown(Key(sprite, "1"));
            Frames(10);
            // One press of key 1 sends "01 00" at once.
            Assert.Equal("01 00", sent["Sprite"]);

            var rotation = Pad<UpStoneInputRotation>("Rotation");
            rotation.Init(counts => sent["Rotation"] = string.Join(" ", counts));
            rotation.OnButtonDown(rotation.transform.Find("2").GetComponent<RotationButton>());
            Frames(30);
            // One press of button 2 gives counts "0 1" and, after 30 frames, turns the button to
            // 45 degrees.
            Assert.Equal("0 1", sent["Rotation"]);
            Assert.Equal(45f, rotation.transform.Find("2").localRotation.eulerAngles.z, 2);
        }
    }
}
