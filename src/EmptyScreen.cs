/*
 * A screen with no extra behavior when shown or hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmptyScreen : BaseScreen
{
	protected override void OnShow() { }
	protected override void OnHide() { }
}
