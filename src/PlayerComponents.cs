/*
 * Dresses the player avatar from the stored student profile. Skin colour picks a texture region,
 * and face, hat, clothing and weapon each show one child of their container object while hiding
 * the rest. ShowComponents applies all five at Start and can be called again after the profile
 * changes. Awake publishes the instance through a static field so other scripts can reach it.
 */
using static Assets.WebServices.Models.Student;
using UnityEngine;

public class PlayerComponents : MonoBehaviour
{
    public static PlayerComponents Instance;
    public SkinnedMeshRenderer smRenderer;
    public GameObject faces;
    public GameObject hats;
    public GameObject cloths;
    public GameObject weapons;

    public void Awake()
    {
        // The last instance to wake overwrites this field, so with several avatars only one is
        // reachable.
        Instance = this;
    }

    void Start()
    {
        this.ShowComponents();
    }

    public void UpdateSkin()
    {
        // Every branch uses a 0.16 by 0.16 tile, and the offset picks which tile; for example,
        // Yellow shows u and v from 0.48 to 0.64. Any unmatched value, including null, falls to
        // the last offset.
        if (GameController.storage.student.SkinColor == Skin.Yellow.ToString())
        {
            smRenderer.material.mainTextureScale = new Vector2(0.16f, 0.16f);
            smRenderer.material.mainTextureOffset = new Vector2(0.48f, 0.48f);
        }
        else if (GameController.storage.student.SkinColor == Skin.Orange.ToString())
        {
            smRenderer.material.mainTextureScale = new Vector2(0.16f, 0.16f);
            smRenderer.material.mainTextureOffset = new Vector2(0.32f, 0.32f);
        }
        else if (GameController.storage.student.SkinColor == Skin.Brown.ToString())
        {
            smRenderer.material.mainTextureScale = new Vector2(0.16f, 0.16f);
            smRenderer.material.mainTextureOffset = new Vector2(0f, 0.48f);
        }
        else if (GameController.storage.student.SkinColor == Skin.Black.ToString())
        {
            smRenderer.material.mainTextureScale = new Vector2(0.16f, 0.16f);
            smRenderer.material.mainTextureOffset = new Vector2(0.32f, 0.48f);
        }
        else
        {
            smRenderer.material.mainTextureScale = new Vector2(0.16f, 0.16f);
            smRenderer.material.mainTextureOffset = new Vector2(0.64f, 0.48f);
        }
    }

    public void UpdateFace()
    {
        // Hides every face first so only the chosen one stays visible.
        foreach (Transform child in faces.transform)
        {
            child.gameObject.SetActive(false);
        }

        if (GameController.storage.student.FaceType == Assets.WebServices.Models.Student.Face.Smile.ToString())
        {
            // Children are picked by index, so faces needs at least three children in the order
            // Smile, Surprised, then the fallback for any other value.
            faces.transform.GetChild(0).gameObject.SetActive(true);
        }
        else if (GameController.storage.student.FaceType == Assets.WebServices.Models.Student.Face.Surprised.ToString())
        {
            faces.transform.GetChild(1).gameObject.SetActive(true);
        }
        else
        {
            faces.transform.GetChild(2).gameObject.SetActive(true);
        }
    }

    public void UpdateHats()
    {
        foreach (Transform child in hats.transform)
        {
            child.gameObject.SetActive(false);
        }

        // Level is one-based: level 1 shows child 0, and a level below 1 or above the child count
        // throws.
        hats.transform.GetChild(GameController.storage.student.Inventory.Hat.Level - 1).gameObject.SetActive(true);
    }

    public void UpdateCloth()
    {
        foreach (Transform child in cloths.transform)
        {
            child.gameObject.SetActive(false);
        }

        cloths.transform.GetChild(GameController.storage.student.Inventory.Cloth.Level - 1).gameObject.SetActive(true);
    }

    public void UpdateWeapon()
    {
        foreach (Transform child in weapons.transform)
        {
            child.gameObject.SetActive(false);
        }

        weapons.transform.GetChild(GameController.storage.student.Inventory.Weapon.Level - 1).gameObject.SetActive(true);
    }

    public void ShowComponents()
    {
        this.UpdateSkin();
        this.UpdateFace();
        this.UpdateHats();
        this.UpdateCloth();
        this.UpdateWeapon();
    }
}
