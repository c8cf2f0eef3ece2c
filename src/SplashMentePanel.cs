/*
 * Adds nothing of its own and reuses SplashBasePanel's Show and Dissmiss.
 */
using UnityEngine;
using P31RestKit;
using Y3.Entities;

public class SplashMentePanel : SplashBasePanel
{
}
