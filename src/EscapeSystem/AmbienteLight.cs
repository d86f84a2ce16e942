/*
 * Keeps an ambient color and intensity as state. A named preset sets or blends the color, and HSV
 * shifts adjust the value or saturation of whatever color is current. Intensity is only stored and
 * exposed, and nothing in this class applies either value to a light.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EscapeSystem
{
    /// <summary>
    /// 環境光。時間帯のプリセット（夜、暁、昼、黄昏…）から色を決め、明るさ・彩度をずらす
    /// </summary>
    public class AmbienteLight : MonoBehaviour
    {
        [Serializable]
        public class LightPreset
        {
            public string name;
            public Color color = Color.white;
        }

        [SerializeField]
        List<LightPreset> presets = new List<LightPreset>();

        /// <summary>
        /// 今の環境光の色
        /// </summary>
        public Color LightColor { get; private set; } = Color.white;

        /// <summary>
        /// 今の光の強さ
        /// </summary>
        public float Intensity { get; private set; } = 1f;

        /// <summary>
        /// プリセットの色にする（それまでの調整は上書き）
        /// </summary>
        public void SetLightColor(string preset)
        {
            LightPreset data = GetPreset(preset);
            if (data != null)
            {
                LightColor = data.color;
            }
        }

        /// <summary>
        /// HSVの明度にdeltaを足す
        /// </summary>
        public void AddColorValue(float delta)
        {
            float h, s, v;
            // For a gray color the hue comes back as 0, so raising saturation from gray tints it
            // toward red.
            Color.RGBToHSV(LightColor, out h, out s, out v);
            SetHSV(h, s, v + delta);
        }

        /// <summary>
        /// HSVの彩度にdeltaを足す
        /// </summary>
        public void AddColorSaturation(float delta)
        {
            float h, s, v;
            Color.RGBToHSV(LightColor, out h, out s, out v);
            SetHSV(h, s + delta, v);
        }

        /// <summary>
        /// 今の色からプリセットの色へtだけ寄せる
        /// </summary>
        public void LerpLightColor(string preset, float t)
        {
            LightPreset data = GetPreset(preset);
            if (data != null)
            {
                // Color.Lerp clamps t to 0..1. A t of 0.5 lands halfway between the current and
                // preset colors, and repeated calls approach the preset gradually.
                LightColor = Color.Lerp(LightColor, data.color, t);
            }
        }

        public void SetLightIntensity(float intensity)
        {
            Intensity = intensity;
        }

        LightPreset GetPreset(string preset)
        {
            // The first preset with a matching name wins. When none matches, the warning is logged
            // and the callers leave the color unchanged.
            LightPreset data = presets.Find(p => p.name == preset);
            if (data == null)
            {
                Debug.LogWarning("環境光のプリセットがありません: " + preset);
            }
            return data;
        }

        void SetHSV(float h, float s, float v)
        {
            float alpha = LightColor.a;
            // Saturation and value are clamped to 0..1, so a value of 0.9 plus a delta of 0.3
            // gives 1. The old alpha is restored because HSVToRGB returns an opaque color.
            Color color = Color.HSVToRGB(h, Math.Clamp(s, 0f, 1f), Math.Clamp(v, 0f, 1f));
            color.a = alpha;
            LightColor = color;
        }
    }
}
