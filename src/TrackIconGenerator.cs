/*
 * Fills in one level's icon in the track-selection menu from Player's saved arrays and a loaded
 * TrackDescriptor: number, length, best time, a mini-map line, lock, prize, and a cup or flag
 * showing the finishing place. Setup with alreadyDone false loads the descriptor, draws everything
 * and hooks Deselect to the menu's deselectTrack event. With alreadyDone true it only calls
 * update, which rereads Player data and needs track loaded by an earlier Setup. Select and
 * Deselect toggle the selector and tint the Quads.
 */
using UnityEngine;
using Drakkar.TextBox;

public class TrackIconGenerator : MonoBehaviour
{
    public CCText LevelNumber;
    public CCText TrackLength;
    public CCText TimeText;
    public LineRenderer Line;
    public GameObject Selector;
    public GameObject Lock;
    public GameObject Cup;
    public GameObject Hard;
    public GameObject Flag;
    public GameObject Prize;

    public CCText CupText;
    public CCText FlagText;
    public CCText CupCounter;
    
    public Drakkar.QuadMapper[] Quads;
    public GameObject[] Shots;

    internal int index;
    internal TrackDescriptor track;

    /// <summary>
    /// Scratch values kept as fields and reused by the mini-map and tint code; i is also Setup's
    /// loop counter.
    /// </summary>
    float width, height, norm;
    float X, Y;
    Vector3 v3;
    int i, count;
    Color col;

    public void Setup(int level, bool alreadyDone)
    {
        index = level;
        int cupCount = 0;

        int group;
        // Start of this level's block of five, e.g. level 12 gives group 10.
        group = level - level % 5;

        bool rightCup=false;

        if (alreadyDone)
        {
            update();

            // Counts cups in the previous block of five, for level 12 levels 5 to 9: first place
            // on a boss track, or a place of 0 to 2 elsewhere.
            if (index > 4)
            {

                cupCount = 0;
                for (i = group-5; i < group; i++)
                {

                    if(Player.BossList[i].BossPresent)
                    {
                        if (Player.TrackPosition[i] == 0)
                        {
                            cupCount++;
                        }
                    }
                    else if (Player.TrackPosition[i] <= 2)
                    {
                        cupCount++;
                    }
                    
                }
                CupCounter.Text = cupCount.ToStringLookup() + "/5";
                CupCounter.UpdateText();
            }

            return;
        }

        track = ResourcesList.LoadTrackDescriptor(level);

        Prize.SetActive(Player.BossList[level].BossPresent);
        
        LevelNumber.Text = (level + 1).ToString();
        TrackLength.Text = Mathf.FloorToInt(track.RoadLength).ToString() + " mt";

        SetTime();

        // Hides every shot and shows only the one indexed by the track type.
        for (i = 0; i < Shots.Length; i++)
            Shots[i].SetActive(false);

        Shots[(int)track.Type].SetActive(true);

        // Both axes are divided by the larger half-extent of the path bounds; X centres the path
        // horizontally and Y is a fixed vertical offset.
        width = track.PathBounds.extents.x;
        height = track.PathBounds.extents.z;
        norm = Mathf.Max(width, height);
        X = track.PathBounds.center.x;
        Y = 1600;

        // Only every second MiniPath point is drawn, so 200 points give 100 vertices.
        count = track.MiniPath.Length / 2;
        Line.SetVertexCount(count);

        Line.SetWidth(transform.localScale.x, transform.localScale.x);

        for (i = 0; i < count; i++)
        {
            // E.g. with norm 100, a point 50 right of X lands at x = 3.5; y uses factor 6 instead
            // of 7.
            v3.x = +7 * (track.MiniPath[i * 2].x - X) / (norm);
            v3.y = +6 * (track.MiniPath[i * 2].y - Y) / (norm);
            v3.z = 0;
            Line.SetPosition(i, v3);
        }

        Lock.SetActive(Player.LockedTracks[index]);

        


        // Locked icons are dimmed to 70% gray with full alpha.
        if (Player.LockedTracks[index])
        {
            col = Color.gray * .7f;
            col.a = 1;
            foreach (Drakkar.QuadMapper q in Quads)
                q.SetColor(col);
        }

        // A stored place of 10 hides every result marker.
        if (Player.TrackPosition[index] == 10)
        {
            //none at all
            Flag.SetActive(false);
            Cup.SetActive(false);
            Hard.SetActive(false);
        }
        else
        {

            // Boss tracks give a cup only for place 0, other tracks for places 0 to 2; the text
            // shows place + 1.
            if(Player.BossList[level].BossPresent)
            {
                rightCup = Player.TrackPosition[index] == 0;
            }
            else
            {
                rightCup = Player.TrackPosition[index] <= 2;
            }
           

            if (rightCup)
            {
                //cup
                Flag.SetActive(false);
                Cup.SetActive(true);
                CupText.Text = (Player.TrackPosition[index] + 1).ToStringLookup();
                CupText.UpdateText();

                Hard.SetActive(Player.HardTracks[index]);
            }
            else
            {
                //flag
                Hard.SetActive(false);
                Flag.SetActive(true);
                Cup.SetActive(false);
                FlagText.Text = (Player.TrackPosition[index] + 1).ToStringLookup();
                FlagText.UpdateText(); //refresh
            }
        }
        

        // Lets the menu's deselectTrack event reset this icon's selector and tint.
        MainMenu_SC.instance.deselectTrack += Deselect;
    }

    /// <summary>
    /// Refreshes the icon from Player data without reloading the descriptor, so track must already
    /// be set. Locked icons also hide the line, length and time.
    /// </summary>
    public void update()
    {
        bool rightCup = false;

        TrackLength.Text = Mathf.FloorToInt(track.RoadLength).ToString() + " mt";
        SetTime();

        Prize.SetActive(Player.BossList[index].BossPresent);

        Lock.SetActive(Player.LockedTracks[index]);
        Line.enabled = !Player.LockedTracks[index];
        TrackLength.gameObject.SetActive(!Player.LockedTracks[index]);
        TimeText.gameObject.SetActive(!Player.LockedTracks[index]);

        if (Player.LockedTracks[index])
        {
            col = Color.gray * .7f;
            col.a = 1;
            foreach (Drakkar.QuadMapper q in Quads)
                q.SetColor(col);
            
        }
        else
        {
            Lock.SetActive(false);
            col = Color.white * .7f;
            col.a = 1;
            foreach (Drakkar.QuadMapper q in Quads)
                q.SetColor(col);
            }

        if (Player.TrackPosition[index] == 10)
        {
            //none at all
            Flag.SetActive(false);
            Cup.SetActive(false);
        }
        else
        {
            if (Player.BossList[index].BossPresent)
            {
                rightCup = Player.TrackPosition[index] == 0;
            }
            else
            {
                rightCup = Player.TrackPosition[index] <= 2;
            }


            if (rightCup)
            {
                //cup
                Flag.SetActive(false);
                Cup.SetActive(true);
                CupText.Text = (Player.TrackPosition[index]+1).ToString();
            }
            else
            {
                //flag
                Flag.SetActive(true);
                Cup.SetActive(false);
                FlagText.Text = (Player.TrackPosition[index] + 1).ToString();
            }
        }
    }

    void SetTime()
    {
        // Splits stored seconds into mm:ss:hh. E.g. 75.25: min 1, sec 15, then (75.25 - 1 - 15) *
        // 100 = 5925, and % 100 in the format leaves 25.
        float sec = Player.TrackTime[index];

        int min = Mathf.FloorToInt(sec / 60);
        int hundredths;

        sec = Mathf.FloorToInt(sec) - min * 60;
        hundredths = Mathf.FloorToInt((Player.TrackTime[index] - min - sec) * 100);

        // A stored time of exactly 1000000 shows dashes instead of digits.
        if (Player.TrackTime[index] == 1000000)
        {
            TimeText.Text = "--:--:--";
        }
        else
        {
            TimeText.Text = string.Format("{0:00}:{1:00}:{2:00}", min, sec, hundredths % 100);
        }
    }


    /// <summary>
    /// Shows the selector; an unlocked icon is also lit full white, while a locked one keeps its
    /// gray tint.
    /// </summary>
    public void Select()
    {
        Selector.SetActive(true);
        if (Player.LockedTracks[index])
            return;

        foreach (Drakkar.QuadMapper q in Quads)
            q.SetColor(Color.white);
    }

    public void Deselect()
    {
        Selector.SetActive(false);

        // Returns early when Player has no lock array or index is past its end, leaving only the
        // selector hidden.
        if (Player.LockedTracks == null||  index > Player.LockedTracks.Lenght-1 )
            return;

        // Locked icons return to 70% gray, unlocked ones to plain Color.gray.
        if (Player.LockedTracks[index])
        {
            col = Color.gray * .7f;
            col.a = 1;
            foreach (Drakkar.QuadMapper q in Quads)
                q.SetColor(col);
        }
        else
            foreach (Drakkar.QuadMapper q in Quads)
                q.SetColor(Color.gray);
    }




   
}
