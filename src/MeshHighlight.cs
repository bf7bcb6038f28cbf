using UnityEngine;

/*
MeshHighlighter class used for any kind of Mesh renderer Highlighting found throughout the game.
Use of this class allows multiple outlining on a single Mesh GameObject. 
Before, per object only one outline could be applied. A shared material across scene has it's outline always applied,
using a material property block solves the issue.
*/

public class MeshHighlight
{
	/// <summary>
	/// Resolved once for every instance in the static constructor.
	/// </summary>
	public static int COLOR, BRIGHTNESS, GOLD;

	static MeshHighlight()
	{
		//Cache shader property IDs so we can reference them in each instance without doing a lot of string checks.
		COLOR 		= Shader.PropertyToID("_Color");
		BRIGHTNESS 	= Shader.PropertyToID("_Brightness");
		GOLD 		= Shader.PropertyToID("_Gold");
	}

	public MaterialPropertyBlock materialBlock { get; private set; }
	private Renderer[] renderers;
	private int length;
	
	public MeshHighlight(Renderer renderer) : this(renderer, new MaterialPropertyBlock())
	{
		//Renderer was assigned, new material block was created
	}

	public MeshHighlight(Renderer renderer, MaterialPropertyBlock materialBlock) : this(new Renderer[]{renderer}, materialBlock)
	{
		//Renderer was assigned, materialBlock assigned in constructor
	}

	public MeshHighlight(Renderer[] renderers) : this(renderers, new MaterialPropertyBlock())
	{
		//Array of renderers was assigned, new material block was created
	}

	/// <summary>
	/// One block serves all renderers. Instances given the same block share its values.
	/// </summary>
	public MeshHighlight(Renderer[] renderers, MaterialPropertyBlock materialBlock)
	{
		Renderers = renderers;
		this.materialBlock = materialBlock;
	}

	#region Public Properties
	public int Length
	{
		get { return length; }
	}

	public Renderer[] Renderers
	{
		get { return renderers; }
		// Caches the length for Apply. A null array throws here.
		set
		{
			renderers = value;
			length = value.Length;
		}
	}

	public float Brightness
	{
		get { return materialBlock.GetFloat(BRIGHTNESS); }
		set { materialBlock.SetFloat(BRIGHTNESS, value); }
	}

	public Color Color
	{
		set { materialBlock.SetColor(COLOR, value); }
	}
	
	public float Gold
	{
		get { return materialBlock.GetFloat(GOLD); }
		set { materialBlock.SetFloat(GOLD, value); }
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Values set on the block show only after Apply. Destroyed renderers are skipped.
	/// </summary>
	public void Apply()
	{
		for (int i=0; i<length; i++)
		{
			Renderer renderer = renderers[i];
			
			if(renderer)
			{
				renderer.SetPropertyBlock(materialBlock);
			}
		}
	}
	
	/// <summary>
	/// Sets both values, then pushes the block once.
	/// </summary>
	public void ApplyHighlight(float brightness, Color color)
	{
		Brightness 	= brightness;
		Color 		= color;

		Apply();
	}

	public void ApplyGold(float gold)
	{
		Gold = gold;

		Apply();
	}

	/// <summary>
	/// After this, Apply does nothing, but the block keeps its values.
	/// </summary>
	public void Dispose()
	{
		renderers = null;
		length = 0;
	}
	#endregion

	//implicit bool operator does a null check on the class
	public static implicit operator bool(MeshHighlight highlight)
	{
		return highlight != null;
	}
}
