/*
 * Base for horizontally snapping character carousels. CreateObjects rebuilds the container
 * children, with one padding slot at each end. It leaves loading to the subclass's LoadCharacters
 * and sets up ScrollSnap so that its callback updates the current index. Spawned characters are
 * parented into a slot's art container, scaled, and switched to the UI layer.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class UICharacterScroll : MonoBehaviour
{
    //Refs
    [Header("Scroll Values")]
    public ScrollSnap scrollSnap;
    public HorizontalLayoutGroup characterContainer;
    public RectTransform characterContainerRectTransform;
    public int containerWidth = 500;
    public float scale = 200;

    public GameObject characterScrollPrefab;

    protected CosmeticSystem.CosmeticItemParams currentCosmeticItem;
    /// <summary>
    /// Holds only the real slots, not the two padding slots, so index i matches display index i.
    /// </summary>
    protected UI_CharacterScrollContainer[] containers;
    /// <summary>
    /// Set through SetDisplayInfo, which ScrollSnap calls as the scroll position changes.
    /// </summary>
    protected int current;
    protected CharacterLocators[] characterLocators;

    public abstract int DisplayCount { get; }

    protected abstract void LoadCharacters();

    protected virtual void SetDisplayInfo(int _current)
    {
        current = _current;
    }

    //Methods

    protected void CreateObjects(int _scrollPos = 0)
    {
        // Removes previous children so repeated calls do not stack containers.
        characterContainerRectTransform.ClearChildObjects();

        int n = DisplayCount;

        var temp = new System.Collections.Generic.List<UI_CharacterScrollContainer>();

        // Padding slot before the first real one, kept out of the containers array.
        CreateCharacterContainer();
        for (int i = 0; i < n; i++)
        {
            temp.Add(CreateCharacterContainer().GetComponent<UI_CharacterScrollContainer>());
        }
        CreateCharacterContainer();
        containers = temp.ToArray();
        characterLocators = new CharacterLocators[containers.Length];

        // Runs after containers and characterLocators exist, so subclasses can index them.
        LoadCharacters();

        // Worked through with containerWidth 500 and n = 3: size is 5, the total is 2500, the step
        // is 500, and the final width is 500*3 = 1500.
        int size = n + 2;
        float containerWidth = this.containerWidth * size;
        float containerStep = containerWidth / size;
        containerWidth = containerStep * n;

        // The highest snap index is n - 1, matching the last real slot.
        scrollSnap.Init(containerWidth, containerStep, n - 1, SetDisplayInfo);
        scrollSnap.SetScrollPos(_scrollPos);
    }

    protected GameObject CreateCharacterContainer()
    {
        return Instantiate(characterScrollPrefab, characterContainer.transform, false);
    }

    public virtual GameObject SpawnCharacterFromID(string _id, int _containerIndex)
    {
        GameObject character = CharacterManager.CreateCharacter(_id, containers[_containerIndex].artContainer);

        // Layer 5 is Unity's built-in UI layer.
        UnityUtil.SetLayerRecursive(character, 5);
        character.transform.localScale = UnityUtil.V3One * scale;
        character.transform.localPosition = UnityUtil.V3Zero;
        // Turns the character half a turn about the Y axis.
        character.transform.Rotate(new Vector3(0, 180, 0));

        return character;
    }

    public void DisableAllCharacters(bool _includeCurrentCharacter = true)
    {
        for (int i = 0; i < containers.Length; i++)
        {
            // With the flag false, the currently selected slot keeps its state.
            if (!_includeCurrentCharacter && i == current)
            {
                continue;
            }
            containers[i].SetState(UI_CharacterScrollContainer.State.ForceDisable);
        }
    }

    public void EnableAllCharacters()
    {
        for (int i = 0; i < containers.Length; i++)
        {
            // The current slot is skipped, leaving its state as it was.
            if (i != current)
            {
                containers[i].SetState(UI_CharacterScrollContainer.State.Active);
            }
        }
    }
}
