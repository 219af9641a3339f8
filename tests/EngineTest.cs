/*
 * Gives every test class the same starting point and the tools to build scene objects in code. The
 * constructor points the game's data folder at a new temporary directory, clears the device
 * choice, resets StandIn and empties the project's static services by reflection. Dispose resets
 * StandIn again and deletes that directory. Make and Child create objects in the order a scene
 * load uses, PopUpWindowsPrefab assembles the pop-up windows from them, and Set, Get and Call
 * reach private members by name.
 */
using System;
using System.IO;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Advent.Tests
{
    /// <summary>Base of every test: a fresh stand-in engine and its own data folder; helpers to build a scene's objects.</summary>
    public abstract class EngineTest : IDisposable
    {
        /// <summary>
        /// A GUID per test instance gives each test its own folder under the system temp path.
        /// </summary>
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "advent-tests", Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Environment.SetEnvironmentVariable("ADVENT_DATA_DIR", DataDir);
            // A null value means no device is chosen, giving the default platform; Device changes
            // it later.
            Environment.SetEnvironmentVariable("ADVENT_DEVICE", null);
            StandIn.Reset();
            // The project's own static services outlive a scene: start each test with fresh ones.
            typeof(Advent.Core.EventManager).GetField("eventManager", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            typeof(Advent.Core.SceneNavigator).GetField("lastHub", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            Advent.Core.AccessControl.Initialize();
        }

        public virtual void Dispose()
        {
            StandIn.Reset();
            // The folder may never have been created. DirectoryNotFoundException is an
            // IOException, so that case is ignored and cleanup does not fail a test.
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }

        /// <summary>Switches the stand-in's platform (Handheld or Desktop).</summary>
        protected static void Device(string device) { Environment.SetEnvironmentVariable("ADVENT_DEVICE", device); StandIn.Reset(); }

        /// <summary>Adds a component to a new inactive object, lets the test set its serialized fields, then activates it (Awake/OnEnable), as a scene load does.</summary>
        protected static T Make<T>(string name = null, Action<T> setup = null, Transform parent = null) where T : Component
        {
            // Without a name, the object takes the component type's name.
            var go = new GameObject(name ?? typeof(T).Name);
            // The object stays inactive until setup has run, so Awake and OnEnable see the fields
            // setup assigns rather than their defaults.
            go.SetActive(false);
            if (parent != null) go.transform.SetParent(parent, false);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        protected static GameObject Child(Transform parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            // Inactive children, such as the reset buttons and panels, let a test check that the
            // code under test shows them.
            go.SetActive(active);
            return go;
        }

        /// <summary>The global pop-up windows prefab (Resources "Prefabs/Pop-Up Windows"): a background with a one- and a two-button window.</summary>
        protected static GameObject PopUpWindowsPrefab() => StandIn.Prefab("Pop-Up Windows", go =>
        {
            var windows = go.AddComponent<GlobalPopUpWindows>();
            // The background starts inactive, and so does each window under it, since Window
            // creates them inactive.
            windows.background = Child(go.transform, "Background", false).AddComponent<RectTransform>();
            windows.modalPopup = Window<ModalPopupWindow>(windows.background);
            windows.modalPopup.button = WindowButton(windows.modalPopup, out windows.modalPopup.buttonText);
            windows.modalTwoOptionPopup = Window<ModalTwoOptionPopupWindow>(windows.background);
            windows.modalTwoOptionPopup.leftButton = WindowButton(windows.modalTwoOptionPopup, out windows.modalTwoOptionPopup.leftButtonText);
            windows.modalTwoOptionPopup.rightButton = WindowButton(windows.modalTwoOptionPopup, out windows.modalTwoOptionPopup.rightButtonText);
        });

        static T Window<T>(Transform parent) where T : PopupWindow
        {
            // The window's own RectTransform becomes its window field, and a Message child holds
            // its text.
            var go = Child(parent, typeof(T).Name, false);
            var window = go.AddComponent<RectTransform>();
            var popup = go.AddComponent<T>();
            popup.window = window;
            popup.message = Child(go.transform, "Message").AddComponent<TextMeshProUGUI>();
            return popup;
        }

        static Button WindowButton(Component window, out TextMeshProUGUI text)
        {
            // Adds a Button child to the window with a Text child under it, returning the label
            // through text.
            var button = Child(window.transform, "Button").AddComponent<Button>();
            text = Child(button.transform, "Text").AddComponent<TextMeshProUGUI>();
            return button;
        }

        /// <summary>Reads or writes a private field or property, as the inspector or the scene would have set it.</summary>
        protected static void Set(object target, string member, object value)
        {
            // A field takes priority over a property of the same name.
            var f = Field(target.GetType(), member);
            if (f != null) { f.SetValue(target, value); return; }
            target.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
        }
        protected static T Get<T>(object target, string member)
        {
            var f = Field(target.GetType(), member);
            if (f != null) return (T)f.GetValue(target);
            return (T)target.GetType().GetProperty(member, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);
        }
        static FieldInfo Field(Type t, string name)
        {
            // GetField with NonPublic does not return private fields declared on a base class, so
            // each type in the chain is searched with DeclaredOnly, nearest first. Null means no
            // class in the chain declares the field.
            for (; t != null; t = t.BaseType)
            {
                var f = t.GetField(name, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null) return f;
            }
            return null;
        }
        /// <summary>
        /// Finds the method by name alone, so an overloaded name throws AmbiguousMatchException;
        /// the camera test reaches Start this way.
        /// </summary>
        protected static object Call(object target, string method, params object[] args)
            => target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }
}
