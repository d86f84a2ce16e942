/*
 * Tests of standalone input devices (ten-keys, a slider tab, a tablet, a light cable, a joystick
 * and a background effect) that are built into one scene and then driven by calling the handlers
 * their taps would fire. Devices.Load resets the engine and the sound log, registers a "Devices"
 * build entry whose creation code builds the objects, queues the load and runs one frame. Every
 * test here calls it first, so no test sees objects or sounds left by another. Objects are then
 * fetched by slash path from the SceneList that built them. Time passes only through Engine.Frame,
 * either directly or through Wait.
 */
using System.Collections.Generic;
using System.Linq;
using EscapeSystem;
using Host;
using TenkeyBase;
using UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The devices that no stage places, built from tests/Scenes/Devices.txt as a scene would hold
    /// them, and driven through the handlers a scene wires to their taps.
    /// </summary>
    public static class Devices
    {
        /// <summary>
        /// The SceneList that built the current scene; Get and Obj look objects up in it by path,
        /// so they work only after Load has set it and the load frame has run.
        /// </summary>
        private static SceneList list;

        public static void Load()
        {
            Engine.Reset();
            // Cleared so that exact checks such as Equal(new[] { "Tenkey_Open" },
            // AudioController.Played) see only the sounds of the running test.
            AudioController.Played.Clear();
            list = new SceneList("");
            // The creation code runs only when the queued load is processed, not here. Build index
            // 0 and the default Single mode mean any scene left loaded is unloaded first.
            SceneManager.AddToBuild("Devices", 0, () => list.Build("Devices"));
            // LoadScene only queues the load, so nothing exists yet; the Frame call after it is
            // what the tests rely on before any Get or Obj.
            SceneManager.LoadScene("Devices");
            Engine.Frame();
        }

        public static T Get<T>(string path) { return list.Object(path).GetComponent<T>(); }

        public static GameObject Obj(string path) { return list.Object(path); }

        /// <summary>
        /// Runs whole frames until the summed frame time reaches seconds. For example, if FrameTime
        /// were 0.05, Wait(0.15f) would run frames at t = 0, 0.05 and 0.1, which is three frames;
        /// float rounding of t can add one more.
        /// </summary>
        public static void Wait(float seconds)
        {
            for (float t = 0; t < seconds; t += Engine.FrameTime) Engine.Frame();
        }
    }

    public class TenkeyTests
    {
        [Fact]
        public void DigitsAreAppendedAndAKeyOfTenOrMoreSendsThem()
        {
            Devices.Load();
            var tenkey = Devices.Get<Tenkey>("Tenkey");
            List<int> sent = null;
            // The callback receives the collected digits. They are copied with ToList at call
            // time, so sent keeps that moment's contents.
            tenkey.SetEvent(keys => sent = keys.ToList());
            // Key2 and Key1 append 2 and 1. Key10, a key of ten or more, sends the list [2, 1]
            // without adding itself to it.
            foreach (var key in new[] { "Key2", "Key1", "Key10" }) tenkey.OnTenKey(Devices.Get<UpObjEvent>("Tenkey/" + key));
            Assert.Equal(new[] { 2, 1 }, sent);
            // A tapped key's animator is left in the "押す" state; this is checked on Key1.
            Assert.Equal("押す", Devices.Get<Animator>("Tenkey/Key1").CurrentState);
        }

        [Fact]
        public void TheLampAskedForFlashes()
        {
            Devices.Load();
            var tenkey = Devices.Get<Tenkey>("Tenkey");
            // StartCoroutine runs the coroutine up to its first yield at once, which is why the
            // lamp and the sound can be checked before any frame runs.
            tenkey.StartCoroutine(tenkey.ITenkeyLampActive(Tenkey.TenkeyLamp.Green));
            Assert.True(Devices.Obj("Tenkey/Green").activeSelf);
            Assert.False(Devices.Obj("Tenkey/Red").activeSelf);
            Assert.Equal(new[] { "Tenkey_Open" }, AudioController.Played);
            // After 0.15 seconds of frames the green lamp is off again.
            Devices.Wait(0.15f);
            Assert.False(Devices.Obj("Tenkey/Green").activeSelf);
        }
    }

    public class TenkeyBaseTests
    {
        /// <summary>
        /// Feeds each key's UIBasicSprite to OnTenKey, as the scene's tap wiring does; for example,
        /// the path "Tenkey2D" and key "3" give "Tenkey2D/3".
        /// </summary>
        private static void Tap(Tenkey2DBase tenkey, string path, params string[] keys)
        {
            foreach (var key in keys) tenkey.OnTenKey(Devices.Get<UIBasicSprite>(path + "/" + key));
        }

        [Fact]
        public void Tenkey2DLabelGrowsToItsCountAndClearRemovesTheLast()
        {
            Devices.Load();
            var tenkey = Devices.Get<Tenkey2D>("Tenkey2D");
            List<int> sent = null;
            tenkey.Init(keys => sent = keys.ToList());
            // Four taps show only three kanji, so the fourth digit is dropped. The sent list
            // proves this: after one clear it is [1, 2], not [1, 2, 3].
            Tap(tenkey, "Tenkey2D", "1", "2", "3", "1");
            Assert.Equal("一二三", Devices.Get<UILabel>("Tenkey2D/Label").text);
            // OnClearKey removes the newest digit. OnEnterKey then sends [1, 2], and the label
            // keeps showing 一二 afterwards.
            tenkey.OnClearKey();
            tenkey.OnEnterKey();
            Assert.Equal("一二", Devices.Get<UILabel>("Tenkey2D/Label").text);
            Assert.Equal(new[] { 1, 2 }, sent);
            // PushedKeyClear empties the digits, so the next tap starts a new number and shows
            // only 三.
            tenkey.PushedKeyClear();
            Tap(tenkey, "Tenkey2D", "3");
            Assert.Equal("三", Devices.Get<UILabel>("Tenkey2D/Label").text);
        }

        [Fact]
        public void Tenkey2DtoSpriteShowsTheNewestDigitFirst()
        {
            Devices.Load();
            var tenkey = Devices.Get<Tenkey2DtoSprite>("Tenkey2DtoSprite");
            // Passing null gives no callback; this test checks only the sprites shown.
            tenkey.Init(null);
            Tap(tenkey, "Tenkey2DtoSprite", "1", "2", "2");
            var slots = new[] { "0", "1" }.Select(n => Devices.Get<UI2DSprite>("Tenkey2DtoSprite/Display/" + n)).ToList();
            // The newest digit goes to slot 0. The third tap (2) is dropped, because one clear
            // leaves just "one", meaning only [1, 2] had been kept.
            Assert.Equal(new[] { "two", "one" }, slots.Select(s => s.sprite2D.name));
            tenkey.OnClearKey();
            Assert.Equal(new[] { "one", "blank" }, slots.Select(s => s.sprite2D.name));
            tenkey.PushedKeyClear();
            Tap(tenkey, "Tenkey2DtoSprite", "2");
            Assert.Equal(new[] { "two", "blank" }, slots.Select(s => s.sprite2D.name));
        }

        [Fact]
        public void ButtonTakesItsNumberFromItsNameAndSwitchesItsLook()
        {
            Devices.Load();
            // The button under "Tenkey2D/3" takes 3 as its Number from its own name.
            var button = Devices.Get<Tenkey2DButton>("Tenkey2D/3");
            button.Init();
            button.ButtonSwitch(true);
            Assert.Equal(3, button.Number);
            Assert.True(button.IsPush && !button.IsNormal);
            // Releasing through the parent ten-key returns the button to its normal look.
            Devices.Get<Tenkey2D>("Tenkey2D").UpTenKey(button);
            Assert.True(button.IsNormal && !button.IsPush);
        }

        [Fact]
        public void ErrorLocksTheKeysForHalfASecondAndSuccessLocksThem()
        {
            Devices.Load();
            var tenkey = Devices.Get<Tenkey2D>("Tenkey2D");
            // Whether this collider is enabled is how the test sees the keys being locked.
            var key = Devices.Get<Collider2D>("Tenkey2D/1");
            tenkey.Init();
            // The error shows "Err" and disables the keys. After half a second both go back.
            tenkey.TenkeyErr();
            Assert.True(Devices.Obj("Tenkey2D/Err").activeSelf);
            Assert.False(key.enabled);
            Devices.Wait(0.5f);
            Assert.False(Devices.Obj("Tenkey2D/Err").activeSelf);
            Assert.True(key.enabled);
            // The Success lamp disables the keys, and no timed unlock is checked after it. Played
            // was not cleared after the error step, so only that Tenkey_Open is present is
            // checked.
            tenkey.SetLampActive(TenkeySystemInfo.Success, true);
            Assert.False(key.enabled);
            Assert.Contains("Tenkey_Open", AudioController.Played);
        }
    }

    public class SliderTabTests
    {
        [Fact]
        public void KeysStepTheirTabAndWrapAndKeyTenSendsThePositions()
        {
            Devices.Load();
            var slider = Devices.Get<SliderTab>("SliderTab");
            List<int> sent = null;
            slider.SetEvent(tabs => sent = tabs.ToList());
            // Each key steps its own tab, and there are two positions before the tab wraps. Key2
            // is stepped once and ends at 1; Key1 is stepped twice and wraps to 0. Key10 then
            // sends the positions in tab order, [0, 1]. The positions also show in the tabs'
            // transforms checked below.
            foreach (var key in new[] { "Key2", "Key1", "Key1", "Key10" }) slider.UpSliderTab(Devices.Get<UpObjEvent>("SliderTab/" + key));
            Assert.Equal(new[] { 0, 1 }, sent);
            Assert.Equal(new Vector3(1, 1, 0), Devices.Obj("SliderTab/Key2").transform.position);
            Assert.Equal(Vector3.zero, Devices.Obj("SliderTab/Key1").transform.position);
        }

        [Fact]
        public void TheRedLampFlashesWithTheErrorSound()
        {
            Devices.Load();
            var slider = Devices.Get<SliderTab>("SliderTab");
            // The red lamp goes with the error sound, where the green lamp of the ten-key plays
            // Tenkey_Open.
            slider.StartCoroutine(slider.ITenkeyLampActive(SliderTab.Lamp.Red));
            Assert.True(Devices.Obj("SliderTab/Red").activeSelf);
            Assert.Equal(new[] { "Tenkey_Error" }, AudioController.Played);
            Devices.Wait(0.15f);
            Assert.False(Devices.Obj("SliderTab/Red").activeSelf);
        }
    }

    public class TabletTests
    {
        [Fact]
        public void EachKeyIsSentAndAHeldKeyWaitsForItsRelease()
        {
            Devices.Load();
            var tablet = Devices.Get<Tablet>("Tablet");
            var key = Devices.Get<UpObjEvent>("Tablet/Key2");
            List<int> sent = null;
            tablet.SetEvent(keys => sent = keys.ToList());
            tablet.OnKey(key);
            // A second press before release is ignored, so only one 2 is sent.
            tablet.OnKey(key);
            Assert.Equal(new[] { 2 }, sent);
            Assert.True(Devices.Obj("Tablet/Push").activeInHierarchy);
            // Releasing hides the Push marker, and the next press is sent again. The callback gets
            // every key so far, so the list becomes [2, 2].
            tablet.UpKey(key);
            Assert.False(Devices.Obj("Tablet/Push").activeSelf);
            tablet.OnKey(key);
            Assert.Equal(new[] { 2, 2 }, sent);
        }

        [Fact]
        public void TheAlertShowsForHalfASecondAndThenCallsBack()
        {
            Devices.Load();
            var tablet = Devices.Get<Tablet>("Tablet");
            bool called = false;
            tablet.StartCoroutine(tablet.IAlertActive(() => called = true));
            Assert.True(Devices.Obj("Tablet/Alert").activeSelf);
            // At 0.45 seconds the callback has not run yet. Another 0.05 seconds (half a second in
            // all) hides the alert and calls it.
            Devices.Wait(0.45f);
            Assert.False(called);
            Devices.Wait(0.05f);
            Assert.False(Devices.Obj("Tablet/Alert").activeSelf);
            Assert.True(called);
        }
    }

    public class ElectricLightTests
    {
        [Fact]
        public void EachPullMovesTheCableOneHeightFurtherAndWraps()
        {
            Devices.Load();
            var light = Devices.Get<ElectricLight>("ElectricLight");
            var cable = Devices.Get<UpObjEvent>("ElectricLight/1");
            List<int> counts = null;
            light.SetEvent(c => counts = c.ToList());
            // The first pull of cable "1" gives counts [0, 1, 0]. The cable's collider stays off
            // while it moves, so it can't be pulled again mid-move.
            light.DownCable(cable);
            Assert.Equal(new[] { 0, 1, 0 }, counts);
            Assert.False(cable.GetColl.enabled);
            Devices.Wait(0.3f);
            // After 0.3 seconds the cable rests half a unit lower and can be pulled again; the
            // check is to four decimals.
            Assert.Equal(-0.5f, cable.LocalPosition.y, 4);
            Assert.True(cable.GetColl.enabled);
            light.DownCable(cable);
            Devices.Wait(0.3f);
            light.DownCable(cable);
            Devices.Wait(0.3f);
            // Three pulls bring the count back to 0 and the cable back to y = 0, so each cable has
            // three positions.
            Assert.Equal(new[] { 0, 0, 0 }, counts);
            Assert.Equal(0f, cable.LocalPosition.y, 4);
        }
    }

    public class UIJoyStickTests
    {
        [Fact]
        public void TheKnobFollowsThePointerInsideTheCircleAndResetsWhenDisabled()
        {
            Devices.Load();
            var stick = Devices.Get<UIJoyStick>("JoyStick");
            stick.Init();
            stick.IsActive = true;
            stick.JoyStickDown();
            // A pointer 35 units out gives an axis of 0.5, and a pointer 200 units out holds the
            // knob at 70 with an axis of 1. So the knob is clamped to a circle of radius 70, and
            // the axis is the offset divided by 70.
            Input.SetPointer(new Vector3(35, 0, 0), true);
            Engine.Frame();
            Assert.Equal(0.5f, stick.Axis.x, 4);
            Input.SetPointer(new Vector3(0, 200, 0), true);
            Engine.Frame();
            Assert.Equal(70f, stick.JoyStickInfo.localPosition.y, 3);
            Assert.Equal(1f, stick.Axis.y, 4);
            // Turning the stick off sets both the axis and the knob back to zero.
            stick.IsActive = false;
            Assert.Equal(Vector2.zero, stick.Axis);
            Assert.Equal(Vector3.zero, stick.JoyStickInfo.localPosition);
        }
    }

    public class BgEffectManagerTests
    {
        [Fact]
        public void InitWithoutAManagerFillsEachGroupInsideTheRangeFromEveryPrefab()
        {
            Devices.Load();
            var effect = Devices.Get<BgEffectManager>("BgEffect");
            // Init is a coroutine. One second of frames is given for it to finish filling the
            // groups.
            effect.StartCoroutine(effect.Init());
            Devices.Wait(1f);
            var spawned = new[] { "BgEffect/Group1", "BgEffect/Group2" }.SelectMany(group =>
            {
                var children = Devices.Obj(group).GetComponentsInChildren<SpriteRenderer>();
                var islands = children.Where(r => r.GetComponent<EffectCloud>() == null);
                // In each group, the 8 sprites without EffectCloud are islands with sorting orders
                // -28, -26 and so on up to -14, that is -28 + 2i for i from 0 to 7. Another 8
                // sprites are clouds.
                Assert.Equal(Enumerable.Range(0, 8).Select(i => -28 + 2 * i), islands.Select(r => r.sortingOrder));
                Assert.Equal(8, children.Count(r => r.GetComponent<EffectCloud>() != null));
                return children;
            }).ToList();
            // Across both groups all four sprite names appear, so every prefab was used.
            Assert.Equal(new[] { "cloud", "cloud2", "island", "island2" }, spawned.Select(r => r.sprite.name).Distinct().OrderBy(n => n));
            // For forty seconds, checked once a second, every spawned sprite stays inside local x
            // from -4 to 8 and y from -2 to 2.
            for (int i = 0; i < 40; i++)
            {
                Devices.Wait(1f);
                Assert.All(spawned, r => Assert.InRange(r.transform.localPosition.x, -4f, 8f));
                Assert.All(spawned, r => Assert.InRange(r.transform.localPosition.y, -2f, 2f));
            }
        }
    }
}
