// A stand-in for the Unity engine's API (UnityEngine), not the engine: only the members that the
// script and the example call, so that the editor script runs on a console.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		// Every object made since the editor started: the stand-in's project. The example empties it for each run.
		public static List<Object> all = new List<Object>();

		public string name;

		public Object() { all.Add(this); }
	}

	public class Shader : Object
	{
		public static Shader Find(string name)
		{
			return all.OfType<Shader>().FirstOrDefault(shader => shader.name == name);
		}
	}

	public enum MaterialPropertyType { Float }

	public class Material : Object
	{
		public Shader shader;
		Dictionary<string, float> values = new Dictionary<string, float>();

		public Material(Shader shader) { this.shader = shader; }

		public void SetFloat(string name, float value) { values[name] = value; }

		public float GetFloat(string name) { return values[name]; }

		public string[] GetPropertyNames(MaterialPropertyType type) { return values.Keys.ToArray(); }

		// Copies the other material's values into this one; this material's shader stays as it is.
		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<string, float> value in mat.values)
				values[value.Key] = value.Value;
		}
	}

	public class GameObject : Object
	{
		public GameObject(string name) { this.name = name; }

		public Component AddComponent(Type componentType)
		{
			Component component = (Component)Activator.CreateInstance(componentType);
			component.gameObject = this;
			return component;
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
	}

	public class Renderer : Component
	{
		public Material[] sharedMaterials = new Material[0];
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public struct Rect
	{
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x; this.y = y; this.width = width; this.height = height;
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
	}

	public static class GUI
	{
		public delegate void WindowFunction(int id);

		// The editor runs OnGUI in passes. Control 0 is a repaint pass: every control prints itself,
		// numbered in the order it is drawn. Else it is an event pass: the control of that number
		// answers, with the argument where it takes one.
		static int control, drawn;
		internal static string argument;

		public static void StartPass(int control, string argument)
		{
			GUI.control = control;
			GUI.argument = argument;
			drawn = 0;
		}

		// Draws one control; true when it is the one that the event pass is for.
		internal static bool Draw(string text)
		{
			drawn++;
			Print(drawn + ". " + text);
			return drawn == control;
		}

		internal static void Print(string text)
		{
			if (control == 0) Console.WriteLine(text);
		}

		public static void DragWindow() { }
	}

	public static class GUILayout
	{
		public static int SelectionGrid(int selected, string[] texts, int xCount)
		{
			string options = string.Join(" | ", texts.Select((text, i) => i + "=" + text + (i == selected ? " (selected)" : "")));
			return GUI.Draw("Selection: " + options) ? int.Parse(GUI.argument) : selected;
		}

		public static void Label(string text) { GUI.Print(text); }

		public static bool Button(string text) { return GUI.Draw("[" + text + "]"); }

		public static void Space(float pixels) { }

		public static bool Toggle(bool value, string text)
		{
			return GUI.Draw((value ? "[x] " : "[ ] ") + text) ? !value : value;
		}

		public static Rect Window(int id, Rect clientRect, GUI.WindowFunction func, string text)
		{
			GUI.Print("-- " + text + " --");
			func(id);
			return clientRect;
		}
	}
}
