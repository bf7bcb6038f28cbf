// Stands in for Unity Standard Assets image effects (UnityStandardAssets.ImageEffects): camera effect components that render nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Grayscale : MonoBehaviour
	{
	}

	public class BloomOptimized : MonoBehaviour
	{
	}
}
