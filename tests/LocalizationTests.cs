/*
 * Checks a localization component that loads a nine-column CSV (ID followed by eight languages).
 * The tests cover which language wins at startup, how rows are parsed, how an online dictionary
 * replaces the local one after a frame, and how a language change is announced and saved. Every
 * test builds its component through Loc, which defaults to Korean and optionally points at a
 * dictionary path.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class LocalizationTests : World
{
    /// <summary>
    /// The short "bad,row" line ends parsing, so "late" is never loaded. Lookups of unknown keys,
    /// including the header's "ID", return the key itself.
    /// </summary>
    const string Csv = "ID,ENG,RUS,CHN,KOR,JPN,ESP,FRA,GER\nhi,Hi,Privet,Nihao,Annyeong,Konnichiwa,Hola,Salut,Hallo\nbad,row\nlate,L,L,L,L,L,L,L,L";

    public class Count : MonoBehaviour
    {
        public int n;
        /// <summary>
        /// Subscribes in Awake and unsubscribes in OnDestroy, so the counter sees the first
        /// announcement and leaves no handler behind once destroyed.
        /// </summary>
        void Awake() { Localization.OnLanguageChanged += On; }
        void OnDestroy() { Localization.OnLanguageChanged -= On; }
        void On() { n++; }
    }

    static Localization Loc(string url = null, bool system = false)
    {
        var l = Add<Localization>();
        l.localizatorFile = new TextAsset(Csv);
        l.onlineDictionary = url != null;
        l.serverDictionaryURL = url;
        l.systemLanguageDefault = system;
        l.language = Language.Korean;
        return Wake(l);
    }

    [Fact]
    public void SavedLanguageOutranksTheSystemLanguage()
    {
        var lang = Environment.GetEnvironmentVariable("LANG");
        try
        {
            Environment.SetEnvironmentVariable("LANG", "de_DE.UTF-8");
            // With systemLanguageDefault on and nothing saved, LANG decides the language, so de_DE
            // selects the GER column.
            Assert.Equal("Hallo", Loc(null, true).GetWord("hi"));
            Host.Reset();
            // With the flag off, the inspector default of Korean is used.
            Assert.Equal("Annyeong", Loc().GetWord("hi"));
            Host.Reset();
            // A saved 6 selects FRA, which is CSV column 7, and it outranks LANG. Spanish is saved
            // as 5 for column 6 below, so the column index is the saved value plus one.
            PlayerPrefs.SetInt("Language", 6);
            Assert.Equal("Salut", Loc(null, true).GetWord("hi"));
        }
        finally { Environment.SetEnvironmentVariable("LANG", lang); }
    }

    [Fact]
    public void CsvSkipsTheHeaderAndStopsAtTheFirstShortRow()
    {
        var l = Loc();
        Assert.Equal("Annyeong", l.GetWord("hi"));
        Assert.Equal("ID", l.GetWord("ID"));
        Assert.Equal("late", l.GetWord("late"));
    }

    [Fact]
    public void OnlineDictionaryFallsBackToTheLocalFile()
    {
        var file = Path.GetTempFileName();
        try
        {
            File.WriteAllText(file, Csv.Replace("Annyeong", "Online"));
            Loc(file);
            // Before any frame has run, the online dictionary is not loaded yet, so the key comes
            // back unchanged.
            Assert.Equal("hi", Localization.instance.GetWord("hi"));
            Host.Frame();
            Assert.Equal("Online", Localization.instance.GetWord("hi"));
            Host.Reset();
            Loc(file + ".missing");
            Host.Frame();
            // A missing online file leaves the local Korean entry in place.
            Assert.Equal("Annyeong", Localization.instance.GetWord("hi"));
        }
        finally { File.Delete(file); }
    }

    [Fact]
    public void LanguageChangeIsAnnouncedAndSaved()
    {
        var c = new GameObject().AddComponent<Count>();
        var l = Loc();
        Host.Frame();
        // The first frame announces the startup language once but writes no saved preference.
        Assert.Equal(1, c.n);
        Assert.False(PlayerPrefs.HasKey("Language"));
        l.language = Language.Spanish;
        Host.Frame();
        Host.Frame();
        // The new language takes two frames to reach a second announcement and a stored Spanish
        // value of 5.
        Assert.Equal((2, 5), (c.n, PlayerPrefs.GetInt("Language")));
        Assert.Equal("Hola", l.GetWord("hi"));
    }
}
