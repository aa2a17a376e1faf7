/*
 * Runs the example's Main end to end on a materials file and scripted console input, then checks
 * the printed menu, the window passes and the final material slots; one test calls the builder's
 * classification methods directly. Each run writes the fixed materials plus one renderer line to a
 * temporary file, redirects Console in and out, and returns the text. Input goes first to the menu
 * item, then to control numbers with optional arguments, and dialogs are answered with the button
 * text.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class BackwardMaterialBuilderTests
{
	/// <summary>
	/// Back shares Body's base "Custom Diffuse" with a backward last word; Alien's base differs,
	/// and Flat's shader has a single word.
	/// </summary>
	const string Materials = "material Body: Custom Diffuse Regular: _Glow=2 _Shininess=0.5\n"
		+ "material Skin: Custom Diffuse Regular: _Glow=3\n"
		+ "material Eyes: Custom Eyes Regular: _Glow=1\n"
		+ "material Back: Custom Diffuse Backward: _Glow=0\n"
		+ "material Alien: Plain Bumped Regular: _Glow=5\n"
		+ "material Flat: Standard: _Glow=7\n";
	const string Item = "Set 2-sided Materials";
	const string EndOfInput = "End of input: the window is closed.";

	// Runs the example, as a user does, on the materials above and the renderer line; returns what it prints.
	static string Run(string renderer, params string[] input)
	{
		string path = Path.GetTempFileName();
		File.WriteAllText(path, Materials + renderer);
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		// Once the listed lines are used up, ReadLine returns null and the example closes the
		// window itself, so an absent EndOfInput shows that the window closed on its own.
		Console.SetIn(new StringReader(string.Join("\n", input)));
		Program.Main(new[] { path });
		File.Delete(path);
		// Carriage returns are dropped so that expected strings with "\n" match whatever line
		// ending Console.WriteLine uses.
		return output.ToString().Replace("\r", "");
	}

	static Material Made(string shaderName)
	{
		return new Material(new Shader { name = shaderName });
	}

	[Fact]
	public void MaterialsAreToldApartByTheLastWordOfTheirShaderName()
	{
		BackwardMaterialBuilder builder = new BackwardMaterialBuilder();
		Material regular = Made("Custom Diffuse Regular");
		// Its first word is "Regular" but it counts as backward, so only the last word decides;
		// its base "Regular Diffuse" differs from "Custom Diffuse".
		Material backward = Made("Regular Diffuse Backward");

		Assert.True(builder.IsRegularMaterial(regular));
		Assert.False(builder.IsRegularMaterial(backward));
		Assert.True(builder.IsBackwardMaterial(backward));
		Assert.False(builder.IsBackwardMaterial(regular));
		Assert.True(builder.IsSameBasedMaterials(regular, Made("Custom Diffuse Backward")));
		Assert.False(builder.IsSameBasedMaterials(regular, backward));
	}

	[Theory]
	[InlineData("MeshRenderer")]
	[InlineData("SkinnedMeshRenderer")]
	public void TheContextMenuOpensTheWizardOnTheRegularMaterials(string rendererType)
	{
		string output = Run("renderer " + rendererType + " Hero: Body, Skin, Back, Eyes", Item);

		Assert.Contains("Context menu of the " + rendererType + ":\n  " + Item + "\n", output);
		// Body and Skin share one grid entry, so the grid lists each regular shader once.
		Assert.Contains("== Create & Update Backwards Materials ==\n1. Selection: 0=Custom Diffuse Regular (selected) | 1=Custom Eyes Regular\n", output);
	}

	[Fact]
	public void WithNoRegularMaterialAbortClosesTheWindow()
	{
		string output = Run("renderer MeshRenderer Hero: Back", Item, "1");

		Assert.Contains("Nothing to operate on !", output);
		Assert.Contains("1. [Abort]", output);
		Assert.DoesNotContain(EndOfInput, output);
	}

	[Fact]
	public void TheBackwardMaterialOnTheRendererIsSynchronized()
	{
		// "2" presses control 2 of the first window, and Back receives Body's values.
		string output = Run("renderer MeshRenderer Hero: Body, Back", Item, "2");

		Assert.Contains("have been successfuly synchronized", output);
		Assert.EndsWith("  1. Back (Custom Diffuse Backward) _Glow=2 _Shininess=0.5\n", output);
	}

	[Fact]
	public void WithNoBackwardShaderTheWarningClosesTheWindow()
	{
		// "1 1" picks grid entry 1, Custom Eyes Regular, and "Ok" answers the warning; the slots
		// stay unchanged.
		string output = Run("renderer MeshRenderer Hero: Body, Eyes", Item, "1 1", "2", "Ok");

		Assert.Contains("The Backward shader \"Custom Eyes Backward\" could not be found !\nRTFM", output);
		Assert.DoesNotContain(EndOfInput, output);
		Assert.EndsWith(":\n  0. Body (Custom Diffuse Regular) _Glow=2 _Shininess=0.5\n  1. Eyes (Custom Eyes Regular) _Glow=1\n", output);
	}

	[Fact]
	public void ATargetOfTheSameBaseIsPlacedAfterTheRegularMaterial()
	{
		// "3 Back" sets the object field, and "5" proceeds: Back moves into slot 1 after Body,
		// which pushes Eyes to 2.
		string output = Run("renderer MeshRenderer Hero: Body, Eyes", Item, "2", "Ok", "3 Back", "5");

		Assert.Contains("-- Regular => Backward --", output);
		Assert.DoesNotContain(EndOfInput, output);
		Assert.EndsWith("  1. Back (Custom Diffuse Backward) _Glow=2 _Shininess=0.5\n  2. Eyes (Custom Eyes Regular) _Glow=1\n", output);
	}

	[Fact]
	public void ATargetOfAnotherBaseNeedsForceShader()
	{
		// Proceeding with no target, and then with Flat, fails; Alien with Force Shader toggled by
		// "4" succeeds and takes the backward shader.
		string output = Run("renderer MeshRenderer Hero: Body, Eyes", Item, "2", "Ok", "5", "3 Flat", "5", "2", "Ok", "3 Alien", "5", "2", "Ok", "4", "5");

		Assert.Contains("The selected material is Null !", output);
		Assert.Contains("Target Backup Material : Flat\n4. [ ] Force Shader\n5. [Proceed]\nError !\nCopy failed", output);
		Assert.Contains("Copy failed because of uncompatible shaders.", output);
		Assert.DoesNotContain(EndOfInput, output);
		Assert.EndsWith("  1. Alien (Custom Diffuse Backward) _Glow=2 _Shininess=0.5\n  2. Eyes (Custom Eyes Regular) _Glow=1\n", output);
	}
}
