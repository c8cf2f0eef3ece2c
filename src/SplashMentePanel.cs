using UnityEngine;
using P31RestKit;
using Y3.MiniJSon;
using Y3.Entities;
using Y3.Notice;

/// <summary>
/// Adds nothing to the base panel's show and hide behaviour.
/// </summary>
public class SplashMentePanel : SplashBasePanel
{
}
