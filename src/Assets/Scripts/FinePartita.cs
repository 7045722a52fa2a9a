/*
 * Shows the state of a three-round timed match between the local player and a friend, and keeps it
 * in sync with a server. Awake splits the stored "challenge" preference into a field dictionary,
 * passes the match session to the abandon and play buttons, and starts a server fetch. Regaining
 * application focus repeats that fetch. The fetch posts the stored credentials, takes the first
 * complete record from the '#'-separated reply, replaces the shared dictionary and then runs the
 * status pass. That pass fills in names, avatars and round times, scores each round by the lower
 * time, picks the next track to race, and switches between the in-progress panel and the finished
 * panel with a win or loss message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// The status pass writes palliniP1/P2 and recordsP1/P2 at indices 0 to 2, so each of these arrays
/// needs at least three entries.
/// </summary>
public class FinePartita : MonoBehaviour
{
    private int[] pallini0;
    private int[] pallini1;
    private int[] pallini2;
    /// <summary>
    /// Raw ';'-separated parts of the stored "challenge" preference, filled by Initialize.
    /// </summary>
    private String[] challenge;
    /// <summary>
    /// Match fields keyed by ElencoSfide field names. Initialize builds it, each fetch that finds a
    /// complete record replaces it, and CalculateStatusFromMenu reads it. That pass starts only
    /// when this is non-null.
    /// </summary>
    private Dictionary<String,String> dictionary;

    /// <summary>
    /// Round pips: yellow marks a round that only one player has finished, green a won round (both
    /// sides on a tie), red a lost round, and null a round neither player has played.
    /// </summary>
    public Texture2D pallinoTextureYellow;
    public Texture2D pallinoTextureGreen;
    public Texture2D pallinoTextureRed;

    /// <summary>
    /// Indexed by round 0 to 2. The P1 side of every widget pair is match user 1, who is the local
    /// player only when the user1 flag computed in the status pass is true.
    /// </summary>
    public TextureCroppable[] palliniP1;

    public TextureCroppable[] palliniP2;

    /// <summary>
    /// Per-round time labels. A time of 120 seconds or more shows as TIMEOUT instead of a formatted
    /// time.
    /// </summary>
    public GeneralLabel[] recordsP1;
    public GeneralLabel[] recordsP2;

    public GeneralLabel usernameP1;
    public GeneralLabel usernameP2;

    public GeneralLabel pointsP1;
    public GeneralLabel pointsP2;

    public AvatarIcon avatarP1;
    public AvatarIcon avatarP2;

    /// <summary>
    /// Win and loss messages are chosen from the local player's point of view, not from the P1/P2
    /// side.
    /// </summary>
    public GameObject winMessage;
    public GameObject lostMessage;

    /// <summary>
    /// The middle container stays visible while the match is undecided. The finished container
    /// replaces it once one side has two round wins.
    /// </summary>
    public GameObject middleGameContainer;
    public GameObject finishedGameContainer;

    public AbbandonaButton abbandonaButton;
    public PlayMatchButton playButton;
    /// <summary>
    /// Receives the opponent's username so a rematch can target the same friend.
    /// </summary>
    public GotoSectionButton rivincitaButton;

    /// <summary>
    /// Shown in place of the play button when the local player has finished a round that the
    /// opponent has not.
    /// </summary>
    public TextureCroppable waitingTexture;

    /// <summary>
    /// Copy of the session field, pushed to the abandon and play buttons after each parse.
    /// </summary>
    private String matchSession = string.Empty;

    /// <summary>
    /// Set in Awake when the "showchallenge" preference parses to 1.
    /// </summary>
    private bool fromMenu;

    /// <summary>
    /// Formats seconds as mm:ss:mmm. For example, 75.5 gives minutes 1, seconds 15 and milliseconds
    /// 500, so the result is "01:15:500".
    /// </summary>
    private String FormatTime(float time)
    {
        int minutes = Mathf.FloorToInt(time / 60f);
        int seconds = Mathf.FloorToInt(time - minutes * 60f);
        // Only the fractional part feeds the milliseconds, floored so that 0.9996 gives 999 rather
        // than rounding up to 1000.
        float milliseconds = Mathf.Floor((time - Mathf.Floor(time)) * 1000f);

        // Zero-padding by prefixing zeros and keeping the last two characters: 5 becomes "005" and
        // then "05". A minute value of 100 or more would lose its leading digit, but callers only
        // pass times under 120.
        string minutesText = "00" + minutes.ToString();
        minutesText = minutesText.Substring(minutesText.Length - 2);
        string secondsText = "00" + seconds.ToString();
        secondsText = secondsText.Substring(secondsText.Length - 2);
        string millisecondsText = "000" + milliseconds.ToString();
        millisecondsText = millisecondsText.Substring(millisecondsText.Length - 3);

        string niceTime = minutesText + ":" + secondsText + ":" + millisecondsText;
        return niceTime;
    }

    /// <summary>
    /// Rebuilds the whole screen from dictionary in one pass. The body reaches no yield until its
    /// final yield break, so StartCoroutine runs it to the end before returning. Every round time
    /// and track field is parsed with float.Parse or int.Parse, so dictionary must hold all of them
    /// as numeric text.
    /// </summary>
    IEnumerator CalculateStatusFromMenu()
    {
        Debug.Log("Calculating Status from Menu");
        // Starts from the playable state. Any round where the local player is waiting on the
        // opponent switches back to the waiting texture further down.
        this.waitingTexture.gameObject.SetActive(false);
        this.playButton.gameObject.SetActive(true);
        // The local player is user 1 when the friend-is-user-1 field parses to 0. For example, "0"
        // gives user1 true, and "1" makes the friend user 1.
        bool user1 = dictionary[ElencoSfide.FIELD_FRIEND_IS_U1] != null && int.Parse(dictionary[ElencoSfide.FIELD_FRIEND_IS_U1]) == 0;
         Debug.Log("FRIEND IS U1:"+dictionary[ElencoSfide.FIELD_FRIEND_IS_U1]);
        // Saved under "user1" as 1 or 0, and flushed immediately with Save.
        PlayerPrefs.SetInt("user1", user1 ? 1 : 0);
        PlayerPrefs.Save();

        int currentTrack = 0;
        int currentTrackVerse = 0;
        int currentTrackSky = 0;

      

        // The P1 labels always show user 1, so the local username goes left or right depending on
        // user1.
        if (user1)
        {
            Debug.Log("IM USER 1 SETTINGS NAME");
            usernameP1.text = PlayerPrefs.GetString("username", string.Empty);
            usernameP2.text = dictionary[ElencoSfide.FIELD_USERNAME];
        }
        else
        {
            Debug.Log("IM USER 2 SETTINGS NAME");
            usernameP1.text = dictionary[ElencoSfide.FIELD_USERNAME];
            usernameP2.text = PlayerPrefs.GetString("username", string.Empty);
        }

        //AVATAR
        AvatarsManager avatarManager = null;
        // AvatarsManager is looked up by GameObject name in the loaded scene.
        if (GameObject.Find("AVATARS_MANAGER") != null && GameObject.Find("AVATARS_MANAGER").GetComponent<AvatarsManager>() != null)
        {
            avatarManager = GameObject.Find("AVATARS_MANAGER").GetComponent<AvatarsManager>();
        }

        // Each avatar first tries a file named "avatar_" plus the username plus ".png", requested
        // at the current texture width. When nothing loads, it falls back to a Resources texture
        // named "a" plus an avatar index.
        if (user1)
        {
            Texture2D downloadedTexture = avatarManager.LoadTexturefromFile("avatar_" + PlayerPrefs.GetString("username") + ".png", avatarP1.texture.width);
            if (downloadedTexture != null)
            {
                this.avatarP1.texture = downloadedTexture;
                // Recentres on the old rectangle's centre. With x 100, width 128 and a 64-pixel
                // texture, newX is 100 + 64 - 32 = 132.
                float newX = this.avatarP1.position.x + this.avatarP1.position.width * 0.5f - downloadedTexture.width * 0.5f;
                float newY = this.avatarP1.position.y + this.avatarP1.position.height * 0.5f - downloadedTexture.height * 0.5f;
                // The rectangle becomes a square sized by the texture width. The vertical centring
                // uses the texture height, so the centre is exact for square images.
                this.avatarP1.position.width = this.avatarP1.position.height = downloadedTexture.width;
                this.avatarP1.position.x = newX;
                this.avatarP1.position.y = newY;
            }
            else
            {
                
                // The local player's fallback index comes from the "avatar" preference, defaulting
                // to 0.
                this.avatarP1.texture = (Texture2D) Resources.Load("a" + PlayerPrefs.GetInt("avatar", 0));
            }

            // The friend's avatar is looked up by the friend's username. Its fallback index is the
            // challenge's icon field.
            Texture2D downloadedTexture2 = avatarManager.LoadTexturefromFile("avatar_" + dictionary[ElencoSfide.FIELD_USERNAME] + ".png", this.avatarP2.texture.width);
            if (downloadedTexture2 != null)
            {
                this.avatarP2.texture = downloadedTexture2;
                float newX = this.avatarP2.position.x + this.avatarP2.position.width * 0.5f - downloadedTexture2.width * 0.5f;
                float newY = this.avatarP2.position.y + this.avatarP2.position.height * 0.5f - downloadedTexture2.height * 0.5f;
                this.avatarP2.position.width = this.avatarP2.position.height = downloadedTexture2.width;
                this.avatarP2.position.x = newX;
                this.avatarP2.position.y = newY;
            }
            else
            {
                this.avatarP2.texture = (Texture2D)Resources.Load("a" + dictionary[ElencoSfide.FIELD_ICON]);
            }
        }
        else
        {
            // Mirror of the branch above: the friend is user 1 here, so the friend's avatar goes
            // on the P1 side and the local one on P2.
            Texture2D downloadedTexture = avatarManager.LoadTexturefromFile("avatar_" + dictionary[ElencoSfide.FIELD_USERNAME] + ".png", this.avatarP1.texture.width);
            if (downloadedTexture != null)
            {
                this.avatarP1.texture = downloadedTexture;
                float newX = this.avatarP1.position.x + this.avatarP1.position.width * 0.5f - downloadedTexture.width * 0.5f;
                float newY = this.avatarP1.position.y + this.avatarP1.position.height * 0.5f - downloadedTexture.height * 0.5f;
                this.avatarP1.position.width = this.avatarP1.position.height = downloadedTexture.width;
                this.avatarP1.position.x = newX;
                this.avatarP1.position.y = newY;
            }
            else
            {
                this.avatarP1.texture = (Texture2D)Resources.Load("a" + dictionary[ElencoSfide.FIELD_ICON]);
            }
            Texture2D downloadedTexture2 = avatarManager.LoadTexturefromFile("avatar_" + PlayerPrefs.GetString("username") + ".png", this.avatarP2.texture.width);
            if (downloadedTexture2 != null)
            {
                this.avatarP2.texture = downloadedTexture2;
                float newX = this.avatarP2.position.x + this.avatarP2.position.width * 0.5f - downloadedTexture2.width * 0.5f;
                float newY = this.avatarP2.position.y + this.avatarP2.position.height * 0.5f - downloadedTexture2.height * 0.5f;
                this.avatarP2.position.width = this.avatarP2.position.height = downloadedTexture2.width;
                this.avatarP2.position.x = newX;
                this.avatarP2.position.y = newY;
            }
            else
            {
                this.avatarP2.texture = (Texture2D)Resources.Load("a" + PlayerPrefs.GetInt("avatar", 0));
            }
        }

        
        //SETTING RECORDS
        recordsP1[0].text = float.Parse(dictionary[ElencoSfide.FIELD_U1_T0], CultureInfo.InvariantCulture) < 120 ? FormatTime(float.Parse(dictionary[ElencoSfide.FIELD_U1_T0], CultureInfo.InvariantCulture)) : "TIMEOUT";
        // Times are parsed with the invariant culture, so "75.5" reads the same on every device
        // locale. An unplayed round is stored as 0 and is shown as 00:00:000.
        recordsP1[1].text = float.Parse(dictionary[ElencoSfide.FIELD_U1_T1], CultureInfo.InvariantCulture) < 120 ? FormatTime(float.Parse(dictionary[ElencoSfide.FIELD_U1_T1], CultureInfo.InvariantCulture)) : "TIMEOUT";
        recordsP1[2].text = float.Parse(dictionary[ElencoSfide.FIELD_U1_T2], CultureInfo.InvariantCulture) < 120 ? FormatTime(float.Parse(dictionary[ElencoSfide.FIELD_U1_T2], CultureInfo.InvariantCulture)) : "TIMEOUT";

        // Same rule for user 2's three rounds.
        recordsP2[0].text = float.Parse(dictionary[ElencoSfide.FIELD_U2_T0], CultureInfo.InvariantCulture) < 120 ? FormatTime(float.Parse(dictionary[ElencoSfide.FIELD_U2_T0], CultureInfo.InvariantCulture)) : "TIMEOUT";
        recordsP2[1].text = float.Parse(dictionary[ElencoSfide.FIELD_U2_T1], CultureInfo.InvariantCulture) < 120 ? FormatTime(float.Parse(dictionary[ElencoSfide.FIELD_U2_T1], CultureInfo.InvariantCulture)) : "TIMEOUT";
        recordsP2[2].text = float.Parse(dictionary[ElencoSfide.FIELD_U2_T2], CultureInfo.InvariantCulture) < 120 ? FormatTime(float.Parse(dictionary[ElencoSfide.FIELD_U2_T2], CultureInfo.InvariantCulture)) : "TIMEOUT";

        bool playable1, playable2, playable3;
        playable1 = playable2 = playable3 = false;

        // P1 and P2 count round wins, and a tie counts for both. FinishedSets counts rounds that
        // both players have completed.
        int P1 = 0;
        int P2 = 0;
        int FinishedSets = 0;

        // -1 means no track has been picked yet. The earliest round not finished by both players
        // supplies track, verse and sky. All three stay -1 when every round is finished.
        currentTrack = -1;
        currentTrackVerse =-1;
        currentTrackSky = -1;
        float User1Time;
        float User2Time;

        // Round 1. A time of 0 means that player has not raced this round yet.
        User1Time = float.Parse(dictionary[ElencoSfide.FIELD_U1_T0], CultureInfo.InvariantCulture);
        User2Time = float.Parse(dictionary[ElencoSfide.FIELD_U2_T0], CultureInfo.InvariantCulture);

        // Exactly one nonzero time means the round is half played, so both pips turn yellow.
        if ((User1Time != 0 && User2Time == 0) || (User1Time == 0 && User2Time != 0))
        {
            this.palliniP1[0].texture = pallinoTextureYellow;
            this.palliniP2[0].texture = pallinoTextureYellow;
            // If the finished time belongs to the local player, they wait for the opponent instead
            // of being offered play. The checks in rounds 2 and 3 spell out the same condition
            // more explicitly.
            if ((user1 && User1Time != 0) || (!user1 && User2Time != 0))
            {
                this.waitingTexture.gameObject.SetActive(true);
                this.playButton.gameObject.SetActive(false);
            }
            // Round 1 is checked first, so it sets the track without testing for -1.
            currentTrack = int.Parse(dictionary[ElencoSfide.FIELD_TRACK0]);
            currentTrackVerse = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_VERSE0]);
            currentTrackSky = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_SKY0]);
            playable1 = true;
        }
        else if (User1Time == 0 && User2Time == 0)
        {
            // Neither player has raced this round: no pip is shown, and the round is still
            // available to play.
            this.palliniP1[0].texture = null;
            this.palliniP2[0].texture = null;
            playable1 = true;
            currentTrack = int.Parse(dictionary[ElencoSfide.FIELD_TRACK0]);
            currentTrackVerse = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_VERSE0]);
            currentTrackSky = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_SKY0]);
        }
        else
        {
            // Both finished: the lower time wins. For example, 62.3 against 70.1 makes user 1's
            // pip green and user 2's red, and P1 goes to 1.
            if (User1Time < User2Time)
            {
                this.palliniP1[0].texture = pallinoTextureGreen;
                this.palliniP2[0].texture = pallinoTextureRed;
                P1++;
            }
            else if (User1Time > User2Time)
            {
                this.palliniP1[0].texture = pallinoTextureRed;
                this.palliniP2[0].texture = pallinoTextureGreen;
                P2++;
            }
            else
            {
                // Equal times score for both players and show both pips green.
                P1++;
                P2++;
                this.palliniP1[0].texture = this.palliniP2[0].texture = pallinoTextureGreen;
            }

            // Only rounds with two recorded times count as finished.
            FinishedSets++;
        }


        User1Time = float.Parse(dictionary[ElencoSfide.FIELD_U1_T1], CultureInfo.InvariantCulture);
        User2Time = float.Parse(dictionary[ElencoSfide.FIELD_U2_T1], CultureInfo.InvariantCulture);
        Debug.Log("ROUND 2: " + User1Time + " VS "+User2Time);
        // Round 2 follows the same three cases as round 1.
        if ((User1Time != 0 && User2Time == 0) || (User1Time == 0 && User2Time != 0))
        {
            this.palliniP1[1].texture = pallinoTextureYellow;
            this.palliniP2[1].texture = pallinoTextureYellow;

            if (user1 && User1Time  != 0 && User2Time == 0)
            {
                this.waitingTexture.gameObject.SetActive(true);
                this.playButton.gameObject.SetActive(false);
            }
            else if (!user1 && User2Time != 0 && User1Time == 0)
            {
                this.waitingTexture.gameObject.SetActive(true);
                this.playButton.gameObject.SetActive(false);
            }
            
            // Takes the round 2 track only when round 1 did not already supply one, so the
            // earliest open round wins.
            if (currentTrack == -1)
            {
                currentTrack = int.Parse(dictionary[ElencoSfide.FIELD_TRACK1]);
                currentTrackVerse = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_VERSE1]);
                currentTrackSky = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_SKY1]);
                Debug.Log("ROUND 2: "+User1Time + " VS " + User2Time+" ->"+currentTrack+" / "+currentTrackVerse+" / "+currentTrackSky);
            }
            playable2 = true;
        }
        else if (User1Time == 0 && User2Time == 0)
        {
            this.palliniP1[1].texture = null;
            this.palliniP2[1].texture = null;
            if (currentTrack == -1)
            {
                currentTrack = int.Parse(dictionary[ElencoSfide.FIELD_TRACK1]);
                currentTrackVerse = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_VERSE1]);
                currentTrackSky = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_SKY1]);
            }
            playable2 = true;
        }
        else
        {
            if (User1Time < User2Time)
            {
                this.palliniP1[1].texture = pallinoTextureGreen;
                this.palliniP2[1].texture = pallinoTextureRed;
                P1++;
            }
            else if (User1Time > User2Time)
            {
                this.palliniP1[1].texture = pallinoTextureRed;
                this.palliniP2[1].texture = pallinoTextureGreen;
                P2++;
            }
            else
            {
                P1++;
                P2++;
                this.palliniP1[1].texture = this.palliniP2[1].texture = pallinoTextureGreen;
            }

            FinishedSets++;
        }
        User1Time = float.Parse(dictionary[ElencoSfide.FIELD_U1_T2], CultureInfo.InvariantCulture);
        User2Time = float.Parse(dictionary[ElencoSfide.FIELD_U2_T2], CultureInfo.InvariantCulture);
        // Round 3 follows the same three cases.
        if ((User1Time != 0 && User2Time == 0) || (User1Time == 0 && User2Time != 0))
        {
            this.palliniP1[2].texture = pallinoTextureYellow;
            this.palliniP2[2].texture = pallinoTextureYellow;
            if (user1 && User1Time != 0 && User2Time == 0)
            {
                this.waitingTexture.gameObject.SetActive(true);
                this.playButton.gameObject.SetActive(false);
            }
            else if (!user1 && User2Time != 0 && User1Time == 0)
            {
                this.waitingTexture.gameObject.SetActive(true);
                this.playButton.gameObject.SetActive(false);
            }
            // Round 3's track is used only when both earlier rounds were finished.
            if (currentTrack == -1)
            {
                currentTrack = int.Parse(dictionary[ElencoSfide.FIELD_TRACK2]);
                currentTrackVerse = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_VERSE2]);
                currentTrackSky = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_SKY2]);
            }
            playable3 = true;

        }
        else if (User1Time == 0 && User2Time == 0)
        {
            this.palliniP1[2].texture = null;
            this.palliniP2[2].texture = null;
            if (currentTrack == -1)
            {
                currentTrack = int.Parse(dictionary[ElencoSfide.FIELD_TRACK2]);
                currentTrackVerse = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_VERSE2]);
                currentTrackSky = int.Parse(dictionary[ElencoSfide.FIELD_TRACK_SKY2]);
            }
            playable3 = true;
        }
        else
        {
            if (User1Time < User2Time)
            {
                this.palliniP1[2].texture = pallinoTextureGreen;
                this.palliniP2[2].texture = pallinoTextureRed;
                P1++;
            }
            else if (User1Time > User2Time)
            {
                this.palliniP1[2].texture = pallinoTextureRed;
                this.palliniP2[2].texture = pallinoTextureGreen;
                P2++;
            }
            else
            {
                this.palliniP1[2].texture = this.palliniP2[2].texture = pallinoTextureGreen;
                P1++;
                P2++;
            }

            FinishedSets++;
        }

        // Both point labels reset to "0". Only a side with exactly two round wins receives the
        // match points field.
        pointsP1.text = pointsP2.text = "0";
        if (P1 == 2)
        {
            this.pointsP1.text = dictionary[ElencoSfide.FIELD_MATCH_POINTS];
        }
        else if (P2 == 2)
        {
            this.pointsP2.text = dictionary[ElencoSfide.FIELD_MATCH_POINTS];
        }
        // Zero or one finished round can never decide a best-of-three, so the in-progress panel
        // stays.
        if (FinishedSets == 0)
        {
            this.middleGameContainer.SetActive(true);
            this.finishedGameContainer.SetActive(false);
        }
        else if (FinishedSets == 1)
        {
            this.middleGameContainer.SetActive(true);
            this.finishedGameContainer.SetActive(false);
        }
        else if (FinishedSets == 2)
        {
            // One win each after two rounds leaves round 3 to decide the match.
            if (P1 == 1 && P2 == 1)
            {
                this.middleGameContainer.SetActive(true);
                this.finishedGameContainer.SetActive(false);
            }
            else if (P1 == 2)
            {
                // Two wins for user 1 end the match early, even if round 3 has not been played.
                this.middleGameContainer.SetActive(false);
                this.finishedGameContainer.SetActive(true);

                // user1 true means the P1 side is the local player, so a P1 victory is shown as a
                // win.
                if (user1)
                {
                    this.winMessage.SetActive(true);
                    this.lostMessage.SetActive(false);
                }
                else
                {
                    this.winMessage.SetActive(false);
                    this.lostMessage.SetActive(true);
                }
            }
            else if (P2 == 2)
            {
                // Two wins for user 2: from the local player's side this is a loss when they are
                // user 1 and a win otherwise.
                this.middleGameContainer.SetActive(false);
                this.finishedGameContainer.SetActive(true);
                if (user1)
                {
                    this.winMessage.SetActive(false);
                    this.lostMessage.SetActive(true);
                }
                else
                {
                    this.winMessage.SetActive(true);
                    this.lostMessage.SetActive(false);
                    this.pointsP2.text = dictionary[ElencoSfide.FIELD_MATCH_POINTS];
                }
            }
        }
        else if (FinishedSets == 3)
        {
            // With all three rounds finished, the side that reached exactly two wins takes the
            // finished panel.
            if (P1 == 2)
            {
                this.middleGameContainer.SetActive(false);
                this.finishedGameContainer.SetActive(true);
                if (user1)
                {
                    this.winMessage.SetActive(true);
                    this.lostMessage.SetActive(false);
                }
                else
                {
                    this.winMessage.SetActive(false);
                    this.lostMessage.SetActive(true);
                }
            }
            else if (P2 == 2)
            {
                this.middleGameContainer.SetActive(false);
                this.finishedGameContainer.SetActive(true);
                if (user1)
                {
                    this.winMessage.SetActive(false);
                    this.lostMessage.SetActive(true);
                }
                else
                {
                    this.winMessage.SetActive(true);
                    this.lostMessage.SetActive(false);
                }
            }
        }

        // Stores the chosen track, verse and sky for the next race. They are -1 when no round is
        // left open.
        PlayerPrefs.SetInt("lastTrack", currentTrack);
        PlayerPrefs.SetInt("lastTrackVerse", currentTrackVerse);
        PlayerPrefs.SetInt("lastTrackSky", currentTrackSky );
        // The play button gets the same session and track configuration so pressing it starts the
        // selected round.
        if (this.playButton != null)
        {
            this.playButton.matchSession = dictionary[ElencoSfide.FIELD_SESSION];
            this.playButton.lastTrack = currentTrack;
            this.playButton.lastTrackVerse = currentTrackVerse;
            this.playButton.lastTrackSky = currentTrackSky;
        }
        PlayerPrefs.Save();
        
        Debug.Log("TRACK CONFIGURATION:" + currentTrack + ":" + currentTrackVerse + ":" + currentTrackSky);

        // Hides the connection message that Initialize or OnApplicationFocus showed before the
        // fetch.
        if (GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
        {
            GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().Hide();
        }
        // Ends the coroutine. All work above has already run within the StartCoroutine call.
        yield break;
    }

    /// <summary>
    /// Reads the menu flag and parses the stored challenge before the first frame. That parse also
    /// starts the first server fetch.
    /// </summary>
    void Awake()
    {
        // The preference is stored as text and parsed as an integer, so "1" sets fromMenu.
        fromMenu = int.Parse(PlayerPrefs.GetString("showchallenge", "0")) == 1  ;
        Initialize();
    }

    /// <summary>
    /// Turns the stored challenge record into dictionary and starts the fetch. Nothing happens when
    /// the record has 20 or fewer parts.
    /// </summary>
    private void Initialize()
    {
        // Fields are ';'-separated in a fixed order. Each position maps to one ElencoSfide key
        // below.
        challenge = PlayerPrefs.GetString("challenge", string.Empty).Split(new char[] { ';' });
        Debug.Log("CHALLENGE DETAILS: " + PlayerPrefs.GetString("challenge", string.Empty));
        int count = 0;
        // More than 20 parts are required before reading. The reads below take 25 consecutive
        // positions, from the friend flag up to the match winner.
        if (challenge.Length > 20)
        {
            // d and dictionary refer to the same instance, so each Add below fills the field
            // directly.
            Dictionary<string, string> d = dictionary = new Dictionary<string, string>();

            d.Add(ElencoSfide.FIELD_FRIEND_IS_U1, challenge[count++]);
            d.Add(ElencoSfide.FIELD_USERNAME, challenge[count++]);
            d.Add(ElencoSfide.FIELD_USERID, challenge[count++]);
            d.Add(ElencoSfide.FIELD_FBID, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TWID, challenge[count++]);
            d.Add(ElencoSfide.FIELD_ICON, challenge[count++]);
            d.Add(ElencoSfide.FIELD_U1_T0, challenge[count++]);

            d.Add(ElencoSfide.FIELD_U1_T1, challenge[count++]);
            d.Add(ElencoSfide.FIELD_U1_T2, challenge[count++]);

            d.Add(ElencoSfide.FIELD_U2_T0, challenge[count++]);
            d.Add(ElencoSfide.FIELD_U2_T1, challenge[count++]);
            d.Add(ElencoSfide.FIELD_U2_T2, challenge[count++]);

            d.Add(ElencoSfide.FIELD_TRACK0, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TRACK1, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TRACK2, challenge[count++]);

            d.Add(ElencoSfide.FIELD_TRACK_VERSE0, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TRACK_VERSE1, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TRACK_VERSE2, challenge[count++]);

            d.Add(ElencoSfide.FIELD_TRACK_SKY0, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TRACK_SKY1, challenge[count++]);
            d.Add(ElencoSfide.FIELD_TRACK_SKY2, challenge[count++]);

            d.Add(ElencoSfide.FIELD_RANDOMUSER, challenge[count++]);
            d.Add(ElencoSfide.FIELD_SESSION, challenge[count++]);
            d.Add(ElencoSfide.FIELD_MATCH_TIME, challenge[count++]);
            d.Add(ElencoSfide.FIELD_MATCH_POINTS, challenge[count++]);
            d.Add(ElencoSfide.FIELD_MATCH_WINNER, challenge[count++]);

            Debug.Log(d[ElencoSfide.FIELD_TRACK0] + ":" + d[ElencoSfide.FIELD_TRACK_VERSE0] + ":" + d[ElencoSfide.FIELD_TRACK1] + ":" + d[ElencoSfide.FIELD_TRACK_VERSE1] + ":" + d[ElencoSfide.FIELD_TRACK2] + ":" + d[ElencoSfide.FIELD_TRACK_VERSE2]);
            // The session is copied out and handed to each button that is present.
            matchSession = d[ElencoSfide.FIELD_SESSION];
            if (this.abbandonaButton != null)
            {
                this.abbandonaButton.matchSession = d[ElencoSfide.FIELD_SESSION];
            }
            if (this.playButton != null)
            {
                this.playButton.matchSession = d[ElencoSfide.FIELD_SESSION];
            }
            if (this.rivincitaButton != null)
            {
                this.rivincitaButton.friendName = d[ElencoSfide.FIELD_USERNAME];
            }
            // Shows the connection message while the fetch runs. CalculateStatusFromMenu hides it
            // after a successful fetch, and a failed fetch shows an error instead.
            if (GameObject.Find("MESSAGE_MANAGER") != null
                && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
            {
                GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
            }
            // The fetch runs asynchronously. Until it finishes, the widgets keep whatever state
            // they had in the scene.
            StartCoroutine(CalculateStatusFromGame());
        }
    }

    /// <summary>
    /// Each time the application regains focus, the match is fetched again, so moves the opponent
    /// made meanwhile appear. Losing focus does nothing.
    /// </summary>
    void OnApplicationFocus(bool focused)
    {
        if (focused)
        {
            if (GameObject.Find("MESSAGE_MANAGER") != null
                    && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
            {
                GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowServerConnection();
            }
            Debug.Log("CONTACTING SERVER AFTER APPLICATION FOCUS REGAINED");
            StartCoroutine(CalculateStatusFromGame());
        }
    }




    /// <summary>
    /// Fetches the player's challenge list, adopts the first complete record as the current match,
    /// and then redraws through CalculateStatusFromMenu. On a network error or an empty reply it
    /// stops, and dictionary keeps its previous contents.
    /// </summary>
    IEnumerator CalculateStatusFromGame()
    {
        // Resets the waiting and play state before the request, the same way the status pass does.
        this.waitingTexture.gameObject.SetActive(false);
        this.playButton.gameObject.SetActive(true);
        // challenges is emptied on every fetch, so it only ever holds records from the latest
        // reply.
        challenges.RemoveRange(0, challenges.Count);
        // An empty server falls back to the "server" preference, whose default is debugserver.
        if (server == string.Empty)
        {
            server = PlayerPrefs.GetString("server", debugserver);
        }
        // The URL is base + path + method + escaped username, where the base is debugserver when
        // debug is set. Escaping keeps spaces or symbols in a username from breaking the query
        // string.
        url = (debug ? debugserver : server) + path + method + WWW.EscapeURL(PlayerPrefs.GetString("username", "1"));
        WWWForm form = new WWWForm();
        // Supplying a WWWForm makes the request a POST. The password travels in the body as field
        // "p", while the username and session are in the query.
        form.AddField("p", PlayerPrefs.GetString("password", "nopass"));
        // The stored session, if any, is added as parameter "s". A successful parse below
        // overwrites that preference with the current match session.
        if (!String.IsNullOrEmpty(PlayerPrefs.GetString("session", String.Empty)))
        {
            url = url + "&s=" + WWW.EscapeURL(PlayerPrefs.GetString("session", String.Empty));
        }

        if (String.IsNullOrEmpty(url))
        {
            yield break;
        }
        Debug.Log("Getting UPDATED Challenge from " + url);
        // yield return suspends the coroutine until the request completes or fails.
        WWW www = new WWW(url, form);
        yield return www;
        // A transport error or an empty body both end the fetch. The error text is logged and
        // passed to MessageManager.ShowError.
        if (!String.IsNullOrEmpty(www.error) || String.IsNullOrEmpty(www.text))
        {
            Debug.LogWarning(www.error);
            if (GameObject.Find("MESSAGE_MANAGER") != null && GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>() != null)
            {
                GameObject.Find("MESSAGE_MANAGER").GetComponent<MessageManager>().ShowError(www.error);
            }
            yield break;
        }
        else
        {
            Debug.Log("Challenges returned:" + www.text.Trim());
            //CLEAN THE STRING FROM TRAILING WHITE SPACES
            challengesArray = www.text.Trim().Split(new char[] { '#' });
            if (challengesArray.Length > 0)
            {
                foreach (String challenge in challengesArray)
                {
                    // Each record is split on ';'. Records with fewer than 20 parts are skipped,
                    // and the parse reads the same 25-field layout as Initialize.
                    string[] details = challenge.Split(new char[] { ';' });
                    int i = 0;
                    if (details.Length >= 20)
                    {
                        Dictionary<String, String> d = new Dictionary<String, String>();

                        d.Add(ElencoSfide.FIELD_FRIEND_IS_U1, details[i++]);
                        d.Add(ElencoSfide.FIELD_USERNAME, details[i++]);
                        d.Add(ElencoSfide.FIELD_USERID, details[i++]);
                        d.Add(ElencoSfide.FIELD_FBID, details[i++]);
                        d.Add(ElencoSfide.FIELD_TWID, details[i++]);
                        d.Add(ElencoSfide.FIELD_ICON, details[i++]);
                        d.Add(ElencoSfide.FIELD_U1_T0, details[i++]);

                        d.Add(ElencoSfide.FIELD_U1_T1, details[i++]);
                        d.Add(ElencoSfide.FIELD_U1_T2, details[i++]);

                        d.Add(ElencoSfide.FIELD_U2_T0, details[i++]);
                        d.Add(ElencoSfide.FIELD_U2_T1, details[i++]);
                        d.Add(ElencoSfide.FIELD_U2_T2, details[i++]);

                        d.Add(ElencoSfide.FIELD_TRACK0, details[i++]);
                        d.Add(ElencoSfide.FIELD_TRACK1, details[i++]);
                        d.Add(ElencoSfide.FIELD_TRACK2, details[i++]);

                        d.Add(ElencoSfide.FIELD_TRACK_VERSE0, details[i++]);
                        d.Add(ElencoSfide.FIELD_TRACK_VERSE1, details[i++]);
                        d.Add(ElencoSfide.FIELD_TRACK_VERSE2, details[i++]);

                        d.Add(ElencoSfide.FIELD_TRACK_SKY0, details[i++]);
                        d.Add(ElencoSfide.FIELD_TRACK_SKY1, details[i++]);
                        d.Add(ElencoSfide.FIELD_TRACK_SKY2, details[i++]);

                        d.Add(ElencoSfide.FIELD_RANDOMUSER, details[i++]);
                        d.Add(ElencoSfide.FIELD_SESSION, details[i++]);
                        d.Add(ElencoSfide.FIELD_MATCH_TIME, details[i++]);
                        d.Add(ElencoSfide.FIELD_MATCH_POINTS, details[i++]);
                        d.Add(ElencoSfide.FIELD_MATCH_WINNER, details[i++]);

                        // The parsed record is kept in challenges, and its session is saved under
                        // "session" so the next fetch sends it back.
                        challenges.Add(d);
                        Debug.Log("Found CHALLENGE WITH MATCHSESSION: "+d[ElencoSfide.FIELD_SESSION]);
                        PlayerPrefs.SetString("session", d[ElencoSfide.FIELD_SESSION]);
                        PlayerPrefs.Save();
                        // Replacing dictionary here is what makes the following status pass show
                        // server data instead of the stored challenge.
                        dictionary = d;
                        matchSession = d[ElencoSfide.FIELD_SESSION];
                        Debug.Log("Challenge analyzing: " + challenge);
                        // Only the first complete record is used. Later records in the reply are
                        // ignored.
                        break;
                    }
                }
            }
            // Buttons get matchSession even when no record matched, in which case it keeps the
            // value from Initialize or the previous fetch.
            if (this.abbandonaButton != null)
            {
                this.abbandonaButton.matchSession = matchSession;
            }
            if (this.playButton != null)
            {
                this.playButton.matchSession = matchSession;
            }
            // The rematch target is only updated when a dictionary with a username exists.
            if (this.rivincitaButton != null && dictionary!=null && dictionary[ElencoSfide.FIELD_USERNAME] != null)
            {
                this.rivincitaButton.friendName = dictionary[ElencoSfide.FIELD_USERNAME];
            }
        }

        // The redraw uses whichever dictionary is current: the one just fetched, or Initialize's
        // copy if the reply had no complete record.
        if (dictionary != null) StartCoroutine(CalculateStatusFromMenu());
    }

    /// <summary>
    /// When true, requests go to debugserver instead of server.
    /// </summary>
    [SerializeField]
    public bool debug = false;

    /// <summary>
    /// Base used when debug is true, and the default for the "server" preference.
    /// </summary>
    public readonly string debugserver = "localhost:8888";
    /// <summary>
    /// path and method are joined in this order, and the escaped username is appended after method.
    /// </summary>
    public readonly string path = "/lorlelix.php?o=";
    public readonly string method = "challengelist&u=";

    /// <summary>
    /// Default base for requests. When cleared, CalculateStatusFromGame reads the "server"
    /// preference instead.
    /// </summary>
    private string server = "https://www.race-server.example";
    /// <summary>
    /// Rebuilt from scratch on every fetch.
    /// </summary>
    private string url = string.Empty;
    /// <summary>
    /// Parsed challenge dictionaries from the latest reply. Because the parse loop stops at the
    /// first complete record, it holds at most one.
    /// </summary>
    private ArrayList challenges = new ArrayList();

    /// <summary>
    /// Raw '#'-separated records from the latest successful reply.
    /// </summary>
    private String[] challengesArray;
}
