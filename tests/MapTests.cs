using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MapTests
{
    // Alpha is held by Reds, Beta is Abandoned in 3025, and Gamma is held by Reds in 2830 but by no
    // faction in 3025.
    static void Start(string redsColour = "#FF0000")
    {
        string dir = Directory.CreateTempSubdirectory().FullName;
        // The era columns hold faction IDs; 9 matches no row of f.csv.
        File.WriteAllText(dir + "/s.csv", "id,name,sarna,x,y,2830,3025\n1,Alpha,w/Alpha,10,-20,2,2\n2,Beta,w/Beta,5,5,2,1\n3,Gamma,w/Gamma,0,0,2,9\n");
        File.WriteAllText(dir + "/f.csv", $"ID,factionName,color\n1,Abandoned,#888\n2,Reds,{redsColour}\n");
        Map.Start(dir + "/s.csv", dir + "/f.csv");
    }

    // What the action prints on the screen (standard output) and in the player log (standard error).
    static (string screen, string log) Capture(Action action)
    {
        TextWriter oldOut = Console.Out, oldError = Console.Error;
        StringWriter screen = new(), log = new();
        Console.SetOut(screen);
        Console.SetError(log);
        try { action(); } finally { Console.SetOut(oldOut); Console.SetError(oldError); }
        return (screen.ToString(), log.ToString());
    }

    [Fact]
    public void LoaderSceneEndsAndMainRuns()
    {
        Assert.DoesNotContain("Exception", Capture(() => Start()).log);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoadInnerSphere>());
        Assert.Same(Map.main, UnityEngine.Object.FindObjectOfType<Main>());
        Assert.Equal("3025", Map.main.cur_year.text);
    }

    [Fact]
    public void Era3025ShowsOnlySystemsHeldByAFaction()
    {
        Start();
        // Single fails unless exactly one star is active, so Beta and Gamma must both be hidden.
        SystemInfos alpha = Assert.Single(Map.Stars());
        Assert.Equal(("Alpha", "Reds", "10, -20", "w/Alpha"), (alpha.sys_name, alpha.sys_owner, alpha.sys_coords, alpha.sys_sarna));
        Color c = alpha.GetComponent<SpriteRenderer>().color;
        Assert.Equal((1f, 0f, 0f, 1f), (c.r, c.g, c.b, c.a));
        Assert.Equal("Alpha", Map.Label(alpha).GetComponent<TMP_Text>().text);
    }

    [Fact]
    public void FactionColourThatIsNotHtmlLogsColorWrong()
    {
        // "red" has no leading '#', so the colour parser refuses it.
        Assert.Contains("color wrong", Capture(() => Start("red")).log);
    }

    [Fact]
    public void SliderShowsItsEraAndAValueWithNoCaseKeepsIt()
    {
        Start();
        Map.Step("slider 0");
        // In 2830 all three systems belong to Reds; a slider value of 2.5 leaves the era at 2830.
        Assert.Equal(("2830", 3), (Map.main.cur_year.text, Map.Stars().Length));
        Map.Step("slider 2.5");
        Assert.Equal(("2830", 3), (Map.main.cur_year.text, Map.Stars().Length));
    }

    [Fact]
    public void WheelZoomsWithinBoundsAndRescalesStarsAndLabels()
    {
        Start();
        // Each tuple lists the camera size, the star scale and the label state expected after that
        // line.
        foreach (var (line, size, scale, label) in new[] { ("scroll 1", 275f, 5f, false), ("scroll 20", 125f, 4f, true), ("scroll -20", 500f, 10f, false) })
        {
            Map.Step(line);
            SystemInfos alpha = Map.Stars()[0];
            Assert.Equal((size, scale, label), (Map.cam.orthographicSize, alpha.transform.localScale.x, Map.Label(alpha).activeSelf));
        }
    }

    [Fact]
    public void DragKeepsTheWorldPointUnderTheCursorButNotOverTheUI()
    {
        Start();
        // A press 108 pixels right of centre and a drag back to centre move the camera 108 * 600 /
        // 1080 = 60 units.
        Map.Step("down 1068 540");
        Map.Step("drag 960 540");
        Assert.Equal(60f, Map.cam.transform.position.x, 3);
        Map.Step("ui on");
        Map.Step("down 960 540");
        // This drag is over the UI, so the camera stays at 60.
        Map.Step("drag 500 500");
        Assert.Equal(60f, Map.cam.transform.position.x, 3);
    }

    [Fact]
    public void ClickFillsThePanelButNotOverTheUI()
    {
        Start();
        Map.Step("ui on");
        Map.Step("click Alpha");
        Assert.Null(Map.main.sys_name_txt.text);
        Map.Step("ui off");
        Map.Step("click Alpha");
        var panel = new[] { Map.main.sys_name_txt, Map.main.sys_owner_txt, Map.main.sys_coords_txt, Map.main.sys_sarna_txt };
        Assert.Equal(new[] { "Alpha", "Reds", "10, -20", "w/Alpha" }, panel.Select(t => t.text));
    }

    [Fact]
    public void LinkOpensTheClickedSystemsWikiPage()
    {
        Start();
        Map.Step("click Alpha");
        // Trim drops the line break that WriteLine adds.
        Assert.Equal("OpenURL w/Alpha", Capture(() => Map.Step("link")).screen.Trim());
    }

    [Fact]
    public void EscapeQuits()
    {
        Start();
        // An empty line runs one frame and does not quit.
        Map.Step("");
        Assert.False(Application.hasQuit);
        Map.Step("esc");
        Assert.True(Application.hasQuit);
    }
}
