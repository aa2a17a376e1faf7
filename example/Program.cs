// Plays the Unity editor's part on the console, over the stand-in in stubs/: loads a renderer's
// materials, opens its context menu and runs the window that the chosen item opens.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Program
{
	/// <summary>
	/// Binding flags that find methods of any access, static or instance, so that both static menu
	/// handlers and a private OnGUI are found.
	/// </summary>
	const BindingFlags AnyMethod = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

	public static int Main(string[] args)
	{
		// Empties the shared object list so objects from an earlier call of Main, as the tests
		// make in one process, are not found by Shader.Find or the material lookup.
		Object.all.Clear();
		Renderer renderer = null;
		// A line reads "<kind> <name>: <field>: <values>"; for example, "material Body: Custom
		// Diffuse Regular: _Glow=2" splits into parts ["material Body", " Custom Diffuse Regular",
		// " _Glow=2"] and words ["material", "Body"].
		foreach (string line in File.ReadAllLines(args[0]))
		{
			string[] parts = line.Split(':');
			string[] words = parts[0].Split(' ', 2);
			if (words[0] == "shader")
				new Shader { name = words[1] };
			else if (words[0] == "material")
			{
				string shaderName = parts[1].Trim();
				// A shader that no earlier line declared is made here under that name, so later
				// materials that name it find it through Shader.Find.
				Material material = new Material(Shader.Find(shaderName) ?? new Shader { name = shaderName }) { name = words[1] };
				// Each "name=value" pair is parsed with the invariant culture, so "0.5" reads the
				// same under any locale; a line with no third part sets no values.
				foreach (string value in (parts.Length > 2 ? parts[2] : "").Split(' ', StringSplitOptions.RemoveEmptyEntries))
					material.SetFloat(value.Split('=')[0], float.Parse(value.Split('=')[1], CultureInfo.InvariantCulture));
			}
			else if (words[0] == "renderer")
			{
				string[] typeAndName = words[1].Split(' ', 2);
				// "MeshRenderer Hero" gives a UnityEngine.MeshRenderer, looked up in the assembly
				// that holds Renderer, on a GameObject named "Hero"; a later renderer line
				// replaces the earlier one.
				renderer = (Renderer)new GameObject(typeAndName[1]).AddComponent(typeof(Renderer).Assembly.GetType("UnityEngine." + typeAndName[0]));
				// Each comma-separated name takes the first material made with that name; an
				// unknown name leaves a null slot, which PrintSlots shows as "None".
				renderer.sharedMaterials = parts[1].Split(',').Select(name => Object.all.OfType<Material>().FirstOrDefault(m => m.name == name.Trim())).ToArray();
			}
		}
		PrintSlots(renderer);

		// Only items under "CONTEXT/<renderer type>/" belong to this renderer's menu; the rest of
		// the path is the name that is shown and typed.
		string prefix = "CONTEXT/" + renderer.GetType().Name + "/";
		MenuCommand command = new MenuCommand(renderer);
		MethodInfo[] methods = typeof(BackwardMaterialBuilder).Assembly.GetTypes().SelectMany(type => type.GetMethods(AnyMethod)).ToArray();
		Dictionary<string, MethodInfo> enabledItems = new Dictionary<string, MethodInfo>();
		Console.WriteLine("Context menu of the " + renderer.GetType().Name + ":");
		foreach (MethodInfo method in methods)
			foreach (MenuItem item in method.GetCustomAttributes<MenuItem>().Where(item => !item.validate && item.menuItem.StartsWith(prefix)))
			{
				// An item's validate function is a method with a MenuItem of the same path and
				// validate set; an item without one is always enabled.
				MethodInfo validate = methods.FirstOrDefault(m => m.GetCustomAttributes<MenuItem>().Any(v => v.validate && v.menuItem == item.menuItem));
				bool enabled = validate == null || (bool)validate.Invoke(null, new object[] { command });
				string name = item.menuItem.Substring(prefix.Length);
				Console.WriteLine("  " + name + (enabled ? "" : " (disabled)"));
				if (enabled) enabledItems[name] = method;
			}
		// The first input line picks an item by its exact name; end of input gives "", which
		// matches no item.
		string choice = Console.ReadLine() ?? "";
		if (!enabledItems.ContainsKey(choice))
		{
			Console.WriteLine("\"" + choice + "\" is not an enabled item of the menu.");
			return 1;
		}
		enabledItems[choice].Invoke(null, new object[] { command });

		// The loop runs only while the window that the handler made focused stays focused, so a
		// window that closes itself ends it.
		EditorWindow window = EditorWindow.focusedWindow;
		MethodInfo onGUI = window?.GetType().GetMethod("OnGUI", AnyMethod);
		while (window != null && EditorWindow.focusedWindow == window)
		{
			Console.WriteLine("== " + window.title + " ==");
			// Each round first repaints, which prints the numbered controls, then runs one event
			// pass from the next input line.
			RunPass(window, onGUI, "0");
			string input = Console.ReadLine();
			if (input == null)
			{
				Console.WriteLine("End of input: the window is closed.");
				window.Close();
			}
			else RunPass(window, onGUI, input);
		}
		PrintSlots(renderer);
		return 0;
	}

	// One pass of the window's OnGUI: "0" repaints, "<control number> [<argument>]" works that control.
	static void RunPass(EditorWindow window, MethodInfo onGUI, string input)
	{
		// "3 Back" is control 3 with argument "Back"; a bare "5" has a null argument.
		string[] words = input.Split(' ', 2);
		GUI.StartPass(int.Parse(words[0]), words.Length > 1 ? words[1] : null);
		try
		{
			onGUI.Invoke(window, null);
		}
		catch (TargetInvocationException e)
		{
			// Reflection wraps an exception thrown inside OnGUI; its inner exception is printed
			// and the loop goes on.
			Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
		}
	}

	static void PrintSlots(Renderer renderer)
	{
		Console.WriteLine("Materials of the " + renderer.GetType().Name + " of \"" + renderer.gameObject.name + "\":");
		for (int i = 0; i < renderer.sharedMaterials.Length; i++)
		{
			Material m = renderer.sharedMaterials[i];
			// For a null slot, m?. yields null and ?? falls back to no values; otherwise this
			// gives, for example, " _Glow=2 _Shininess=0.5".
			string values = string.Concat(m?.GetPropertyNames(MaterialPropertyType.Float).Select(p => " " + p + "=" + m.GetFloat(p).ToString(CultureInfo.InvariantCulture)) ?? new string[0]);
			Console.WriteLine("  " + i + ". " + (m == null ? "None" : m.name + " (" + m.shader.name + ")" + values));
		}
	}
}
