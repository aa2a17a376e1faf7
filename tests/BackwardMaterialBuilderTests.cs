using UnityEngine;
using Xunit;

public class BackwardMaterialBuilderTests
{
	static Material Made(string shaderName)
	{
		return new Material(new Shader { name = shaderName });
	}

	[Fact]
	public void MaterialsAreToldApartByTheLastWordOfTheirShaderName()
	{
		BackwardMaterialBuilder builder = new BackwardMaterialBuilder();
		Material regular = Made("Custom Diffuse Regular");
		Material backward = Made("Regular Diffuse Backward");

		Assert.True(builder.IsRegularMaterial(regular));
		Assert.False(builder.IsRegularMaterial(backward));
		Assert.True(builder.IsBackwardMaterial(backward));
		Assert.False(builder.IsBackwardMaterial(regular));
		Assert.True(builder.IsSameBasedMaterials(regular, Made("Custom Diffuse Backward")));
		Assert.False(builder.IsSameBasedMaterials(regular, backward));
	}
}
