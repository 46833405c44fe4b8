/*
 * Shows a star's details when it is clicked: unless the pointer is over UI, OnMouseDown copies
 * this star's SystemInfos values into the info texts held by the Main object.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class StarClick : MonoBehaviour
{
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    private void OnMouseDown()
    {
        if (!EventSystem.current.IsPointerOverGameObject())
        {

            FindObjectOfType<Main>().sys_name_txt.text = GetComponent<SystemInfos>().sys_name;

            FindObjectOfType<Main>().sys_owner_txt.text = GetComponent<SystemInfos>().sys_owner;

            FindObjectOfType<Main>().sys_coords_txt.text = GetComponent<SystemInfos>().sys_coords;

            FindObjectOfType<Main>().sys_sarna_txt.text = GetComponent<SystemInfos>().sys_sarna;
        }

    }
}
