/*
 * Holds one star's display data, filled by Main and read on click.
 */
using UnityEngine;
using TMPro;

public class SystemInfos : MonoBehaviour
{
    public string sys_name;
    public string sys_owner;
    public string sys_coords;
    public string sys_sarna;
}
