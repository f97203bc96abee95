/*
 * Opens the store scene, sends each argument as a message to its objects, and prints the resulting
 * state after each.
 */
using System;
using UnityEngine;

StoreScene scene = new StoreScene();
show("store opened");
foreach (string arg in args)
{
    // A count of 2 keeps any later '=' signs in the value; an argument with no '=' sends null.
    string[] press = arg.Split('=', 2);
    scene.Press(press[0], press.Length > 1 ? press[1] : null);
    show(arg);
}

void show(string after)
{
    string panel = scene.CashPanel.activeSelf ? "cash" : scene.GoldPanel.activeSelf ? "gold" : scene.MainContainer.activeSelf ? "store" : "none";
    Console.WriteLine("== " + after + ": scene " + Constant.Current_Scene + ", panel " + panel + ", cash " + scene.CashText.text
        + ", gold " + scene.GoldText.text + ", ads removed " + AdManager.AdsRemoved + ", level " + Application.loadedLevelName);
}
