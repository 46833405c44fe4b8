/*
 * Builds a star map from two CSV tables and lets the user browse it by year. Awake turns each
 * system row into one hidden star per year column, coloured and named from the faction table.
 * ActivateStars then shows only the stars whose name holds the chosen year and whose owner is
 * known and not abandoned. Start shows 3025 and the slider's ValueChangeCheck picks other years.
 * Update runs Zoom every frame, which rescales active stars and hides their labels when zoomed far
 * out, and dragging the mouse pans the camera.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Globalization;

public class Main : MonoBehaviour {

    /// <summary>
    /// Used in Update to ignore presses and drags while the pointer is over UI elements.
    /// </summary>
    public EventSystem eventSys;

    public string filename;
    public string faction_file;
    /// <summary>
    /// Orthographic size above which Zoom hides the star name labels.
    /// </summary>
    public int distance_font_cutoff;

    public int starScale;
    /// <summary>
    /// Divisor that turns the camera's orthographic size into the star scale in Zoom.
    /// </summary>
    public int autoScaler;

    /// <summary>
    /// Prefab for one star; Awake needs it to carry a SpriteRenderer, a SystemInfos component and a
    /// descendant named P_Name with a TMP_Text.
    /// </summary>
    public GameObject star;
    
    public Slider mainSlider;

    private List<Dictionary<string, object>> data;
    private List<Dictionary<string, object>> dataFactions;

    /// <summary>
    /// Every star built in Awake, one per system and year column, in load order; ActivateStars and
    /// Zoom walk this list.
    /// </summary>
    private List<GameObject> allstarsyear = new List<GameObject>();

    public TMP_Text cur_year;

    public TMP_Text sys_name_txt;
    public TMP_Text sys_owner_txt;
    public TMP_Text sys_sarna_txt;
    public TMP_Text sys_coords_txt;

    public GameObject infoWin;

    static readonly float[] ZoomBounds = { 125.0f, 500.0f };

    private int saveScale=1;

    [SerializeField]
    private Camera cam;
    private Vector3 dragOrigin;
    [SerializeField]
    private float zoomStep, minCamSize, maxCamSize;

    void Awake()
    {
        print("Start CSV" + System.DateTime.Now.ToString());
        data = CSVReader.Read(filename);
        dataFactions = CSVReader.Read(faction_file);
        print("End CSV" + System.DateTime.Now.ToString());
            // Each row describes one system, and its columns are read by position, so the first
            // five must be year, name, sarna, X and Y in that order.
            for (int i = 0; i < data.Count; i++)
        {

            string owner = "na";

           
            int placenumber = 0;

            float X = 0;
            float Y = 0;

            string name="na";
            string coords = "";
            
            string sarna = "na";
            string ownerid = "0";
            string year = "0";

            Color col = Color.black;

            // placenumber counts the columns within this row, so the switch handles them by
            // position rather than by key.
            foreach (KeyValuePair<string, object> item in data[i]) {
                print("Looping:" + i + "=>" + System.DateTime.Now.ToString("hh.mm.ss.ffffff"));
                switch (placenumber)
                {
                    case 0:
                        year = item.Value.ToString();
                        break;
                    case 1:
                        name = item.Value.ToString();
                        break;
                    case 2:
                        sarna = item.Value.ToString();
                        break;
                    case 3:
                        
                        // Invariant culture makes a dot the decimal separator whatever the device
                        // locale is.
                        X = float.Parse(item.Value.ToString(), CultureInfo.InvariantCulture.NumberFormat);
                        coords+= X.ToString();
                        break;
                    case 4:
                     
                        Y = float.Parse(item.Value.ToString(), CultureInfo.InvariantCulture.NumberFormat);
                        coords += ", "+Y.ToString();
                        break;
                    // Every column after the fifth is one year, with the year as its key and the
                    // owner ID as its value, so a row with eight columns yields three stars.
                    default:
                        ownerid = item.Value.ToString();
                        print("owner:" + placenumber + "->" + ownerid + "t:" + System.DateTime.Now.ToString("hh.mm.ss.ffffff"));
                        year= item.Key;
                        print("year:" + placenumber + "->" + year + "t:" + System.DateTime.Now.ToString("hh.mm.ss.ffffff"));
                        // Owner and colour are reset for each year column, so an earlier year's
                        // faction does not carry over when no ID matches.
                        owner = "na";
                        col = Color.black;
                        // The loop does not stop at a match, so if several faction rows share an
                        // ID the last one wins.
                        for (var j = 0; j < dataFactions.Count; j++)
                        {
                            if (dataFactions[j]["ID"].ToString().Equals(ownerid))
                            {
                                print("using avail:" + placenumber + "->" + dataFactions[j]["ID"] + "t:" + System.DateTime.Now.ToString("hh.mm.ss.ffffff"));
                                owner = dataFactions[j]["factionName"].ToString();
                                if (!ColorUtility.TryParseHtmlString(dataFactions[j]["color"].ToString(), out col))
                                {
                                    Debug.LogWarning("color wrong");
                                }
                            }
                        }

                        Vector3 pos = new Vector3(X, Y, 0);

                        GameObject aStar = Instantiate(star, pos, Quaternion.identity);

                        aStar.isStatic = true;

                        aStar.GetComponent<SpriteRenderer>().color = col;


       
                        aStar.GetComponent<SystemInfos>().sys_name = name;
                        aStar.GetComponent<SystemInfos>().sys_coords = coords;
        
                        aStar.GetComponent<SystemInfos>().sys_sarna = sarna;
                        aStar.GetComponent<SystemInfos>().sys_owner = owner;

                        // ActivateStars finds a year's stars by matching this appended year with
                        // Contains.
                        aStar.name+= year;

                        // Stars start hidden; Start calls ActivateStars to show the first year.
                        aStar.SetActive(false);

                        RecursiveFindChild(aStar.transform, "P_Name").gameObject.GetComponent<TMP_Text>().text = name;

                        allstarsyear.Add(aStar);
                        break;
                }
                placenumber++;
            }

        }
    }


    public void Zoom(float zoom)
    {
        // With zoomStep 10 and a zoom of -1, a size of 200 becomes 190, which is then clamped into
        // the min and max range.
        var size = cam.orthographicSize + (zoom * zoomStep);
        cam.orthographicSize = Mathf.Clamp(size, minCamSize, maxCamSize);

        // The cast applies to the size before the division, so this is integer division: size
        // 250.7 with autoScaler 20 gives 250 / 20 = 12, and any result below 4 is raised to 4.
        starScale = (int)cam.orthographicSize / autoScaler;
        if (starScale < 4)
        {
            starScale = 4;
        }
        // Because Update calls this every frame, stars newly shown by ActivateStars take the
        // current scale and label state on the next frame.
        if (cam.orthographicSize > distance_font_cutoff)
        {
            foreach (GameObject star in allstarsyear)
            {
                // Only active stars are changed; hidden ones keep whatever scale they last had.
                if (star.activeInHierarchy)
                {
                    RecursiveFindChild(star.transform, "P_Name").gameObject.SetActive(false);
                    star.transform.localScale = new Vector3(starScale, starScale, 1);
                }
            }

        }
        else
        {
            foreach (GameObject star in allstarsyear)
            {
                if (star.activeInHierarchy)
                {
                    RecursiveFindChild(star.transform, "P_Name").gameObject.SetActive(true);
                    star.transform.localScale = new Vector3(starScale, starScale, 1);
                }
            }
        }

    }

    /// <summary>
    /// Depth-first search of the whole subtree that returns the first descendant with that name, or
    /// null if there is none.
    /// </summary>
    Transform RecursiveFindChild(Transform parent, string childName)
    {
        foreach (Transform child in parent)
        {
            if (child.name == childName)
            {
                return child;
            }
            else
            {
                Transform found = RecursiveFindChild(child, childName);
                if (found != null)
                {
                    return found;
                }
            }
        }
        return null;
    }

    void Start()
    {
        ActivateStars("3025");
    }

    void Update()
    {
        // Scrolling up gives a positive delta, so the minus makes it shrink the orthographic size
        // and zoom in.
        Zoom(-Input.mouseScrollDelta.y);

        if (!eventSys.IsPointerOverGameObject())
        {
            if (Input.GetMouseButtonDown(0))
            {
                // The world point under the cursor at press time; while the button is held, the
                // camera moves by the difference so that point stays under the cursor.
                dragOrigin = cam.ScreenToWorldPoint(Input.mousePosition);
            }
            if (Input.GetMouseButton(0))
            {
                var move = dragOrigin - cam.ScreenToWorldPoint(Input.mousePosition);
                // Keeps the camera's depth unchanged so that only X and Y pan.
                move.z = 0;

                cam.transform.position += move;
            }
        }
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            Application.Quit();
        }
    }

    public void ValueChangeCheck()
    {
        
        // Slider positions 0 to 15 map to fixed years, with 14 and 15 both showing 3075; any other
        // value leaves the current year shown.
        switch (mainSlider.value)
        {
            case 0:
                ActivateStars("2830");
                break;
            case 1:
                ActivateStars("2864");
                break;
            case 2:
                ActivateStars("3025");
                break;
            case 3:
                ActivateStars("3030");
                break;
            case 4:
                ActivateStars("3040");
                break;
            case 5:
                ActivateStars("3049");
                break;
            case 6:
                ActivateStars("3051");
                break;
            case 7:
                ActivateStars("3052");
                break;
            case 8:
                ActivateStars("3057");
                break;
            case 9:
                ActivateStars("3058");
                break;
            case 10:
                ActivateStars("3059");
                break;
            case 11:
                ActivateStars("3063");
                break;
            case 12:
                ActivateStars("3067");
                break;
            case 13:
                ActivateStars("3068");
                break;
            case 14:
                ActivateStars("3075");
                break;
            case 15:
                ActivateStars("3075");
                break;
        }

            Debug.Log(mainSlider.value);
       
    }

    void ActivateStars(string year)
    {
        cur_year.text = year;


        // Everything is hidden first so that stars from the previous year do not stay visible.
        foreach (GameObject star in allstarsyear)
        {
            star.SetActive(false);
        }

        foreach (GameObject star in allstarsyear)
        {
            // A star shows when its name contains the year appended in Awake; owner "na" (no
            // faction ID matched) and "Abandoned" stay hidden.
            if (star.name.Contains(year) && !star.GetComponent<SystemInfos>().sys_owner.Equals("Abandoned") && !star.GetComponent<SystemInfos>().sys_owner.Equals("na"))
            {
                star.SetActive(true);
            }
        }
    }

    public void OpenLink()
    {
        // The sarna text holds the value StarClick copied from the last clicked star, so this
        // opens that system's link.
        Application.OpenURL(sys_sarna_txt.text);
    }
}
