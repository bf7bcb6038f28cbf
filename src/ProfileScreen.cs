/*
 * A screen type that adds no members to BaseScreen.
 */
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using DG.Tweening;

public class ProfileScreen : BaseScreen
{

}
