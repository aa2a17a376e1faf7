// A stand-in for the Unity editor's API (UnityEditor), not the editor: only the members that the
// script and the example call, so that the editor script runs on a console.
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public class MenuItem : Attribute
	{
		public string menuItem;
		public bool validate;

		public MenuItem(string itemName) : this(itemName, false) { }

		public MenuItem(string itemName, bool isValidateFunction)
		{
			menuItem = itemName;
			validate = isValidateFunction;
		}
	}

	public class MenuCommand
	{
		public Object context;

		public MenuCommand(Object inContext) { context = inContext; }
	}

	public class EditorWindow : Object
	{
		// The window that the editor runs; null when it is closed.
		public static EditorWindow focusedWindow;

		public string title;

		public void Close()
		{
			if (focusedWindow == this) focusedWindow = null;
		}

		public void BeginWindows() { }

		public void EndWindows() { }

		public void Repaint() { }
	}

	public class ScriptableWizard : EditorWindow
	{
		public static ScriptableWizard DisplayWizard(string title, Type klass)
		{
			ScriptableWizard wizard = (ScriptableWizard)Activator.CreateInstance(klass);
			wizard.title = title;
			focusedWindow = wizard;
			return wizard;
		}
	}

	public static class EditorUtility
	{
		public static bool DisplayDialog(string title, string message, string ok)
		{
			Console.WriteLine(title + "\n" + message + "\n[" + ok + "]");
			return true;
		}

		// The user's answer is one line: the text of the button.
		public static bool DisplayDialog(string title, string message, string ok, string cancel)
		{
			Console.WriteLine(title + "\n" + message + "\n[" + ok + "] [" + cancel + "]");
			return Console.ReadLine() == ok;
		}
	}

	public static class EditorGUILayout
	{
		public static Object ObjectField(string label, Object obj, Type objType)
		{
			if (!GUI.Draw(label + (obj == null ? "None" : obj.name))) return obj;
			return Object.all.FirstOrDefault(o => objType.IsInstanceOfType(o) && o.name == GUI.argument);
		}
	}
}
