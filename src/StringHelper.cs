/*
 * Formats seconds as mm:ss or hh:mm:ss; the short form drops hours, so 3700 seconds gives 01:40.
 */
using System;
using CALLENEX.Tools;
using Object = System.Object;

public static class StringHelper
{
    public static string ParseTime(float time) => TimeSpan.FromSeconds(time).ToString(@"mm\:ss");

    public static string ParseTimeHours(float time) => TimeSpan.FromSeconds(time).ToString(@"hh\:mm\:ss");
}
