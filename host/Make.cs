// Helpers for the pieces that the scenes and prefabs repeat, as the editor would save them.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Every helper here creates new objects rather than finding existing ones. The Prefabs and
    /// Scenes classes build all their content through these calls.
    /// </summary>
    static class Make
    {
        /// <summary>
        /// Passing ui adds the RectTransform at construction, so the object is a UI element from
        /// the start. Parenting uses worldPositionStays false, and the position is set afterwards
        /// as localPosition, so x, y and z are relative to the parent, or to the world when parent
        /// is null or destroyed.
        /// </summary>
        public static GameObject Obj(string name, Transform parent = null, bool ui = false, float x = 0, float y = 0, float z = 0)
        {
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            if (parent) go.transform.SetParent(parent, false);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        /// <summary>
        /// The new object takes the given name, and only the one component is added to it. That
        /// component is returned, not the GameObject.
        /// </summary>
        public static T Add<T>(string name, Transform parent = null, bool ui = false) where T : Component =>
            Obj(name, parent, ui).AddComponent<T>();

        /// <summary>
        /// The text object is always created as a UI element, and it shows an empty string unless
        /// text is given.
        /// </summary>
        public static Text Text(string name, Transform parent, string text = "")
        {
            var t = Add<Text>(name, parent, true);
            t.text = text;
            return t;
        }

        public static Button Button(string label, Transform parent, UnityEngine.Object target = null, string method = null, object arg = null) =>
            Button<Button>(label, parent, target, method, arg);

        /// <summary>
        /// The generic form lets a Button subclass be created and returned typed. Each button gets
        /// an Image on itself and one child Text named label + " Label" that shows the label. The
        /// click is wired only when target is a live object, so a button made without a target has
        /// no persistent listener until one is wired later.
        /// </summary>
        public static T Button<T>(string label, Transform parent, UnityEngine.Object target = null, string method = null, object arg = null) where T : Button
        {
            var b = Add<T>(label, parent, true);
            b.gameObject.AddComponent<Image>();
            Text(label + " Label", b.transform, label);
            if (target) Wire(b.onClick, target, method, arg);
            return b;
        }

        /// <summary>
        /// Only a null arg selects the overload without an argument. A boxed 0 or false is not
        /// null, so calls such as passing 0 for a group index or false to SetEnabled take the
        /// argument overload.
        /// </summary>
        public static void Wire(UnityEventBase e, UnityEngine.Object target, string method, object arg = null)
        {
            if (arg == null) e.AddPersistentListener(target, method);
            else e.AddPersistentListener(target, method, arg);
        }

        /// <summary>
        /// Every pixel of the size-by-size texture is set one at a time, so size 64 means 4096
        /// SetPixel calls. Apply then pushes the pixels to the GPU copy; without it the texture
        /// would not show the colour.
        /// </summary>
        public static Texture2D Texture(string name, Color color, int size)
        {
            var t = new Texture2D(size, size) { name = name };
            for (int y = 0; y < size; y++)
                for (int x = 0; x < size; x++) t.SetPixel(x, y, color);
            t.Apply();
            return t;
        }

        /// <summary>
        /// The main texture is a 64×64 solid texture with the same name as the material, and the
        /// shader's "_Shadow" float is fixed at 0.5 for every material made here.
        /// </summary>
        public static Material Material(string name, Color color)
        {
            var m = new Material(Shader.Find("Lanrato/Unified Lightmapped")) { name = name, mainTexture = Texture(name, color, 64) };
            m.SetFloat("_Shadow", 0.5f);
            return m;
        }

        // A silent clip of the given length.
        public static AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 8000), 1, 8000, false);

        /// <summary>
        /// The object is not a UI element. playOnAwake is off, so the system stays idle until other
        /// code plays it.
        /// </summary>
        public static ParticleSystem Particles(string name, Transform parent, float x = 0, float y = 0, float z = 0)
        {
            var p = Obj(name, parent, false, x, y, z).AddComponent<ParticleSystem>();
            p.playOnAwake = false;
            return p;
        }

        /// <summary>
        /// Only a main camera gets the "MainCamera" tag, which is what Camera.main looks for.
        /// Cameras made with main false stay untagged.
        /// </summary>
        public static Camera Camera(string name, Transform parent, bool main)
        {
            var cam = Add<Camera>(name, parent);
            if (main) cam.tag = "MainCamera";
            return cam;
        }

        // A serialized field the scripts keep private, set as the editor's inspector sets it.
        public static void Set(object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
