// The character prefabs the game loads by path: each character's art with its locators and cosmetic meshes.
using System;
using System.Linq;
using StandIn;
using UnityEngine;

public static partial class Scene
{
    /// <summary>
    /// Characters/Prefabs/{id}/{prefab}: an Animator, CharacterLocators, a body that takes the locked material, a child
    /// per locator, and under Cosmetics one hidden child per cosmetic mesh of this character.
    /// </summary>
    static void BuildCharacters()
    {
        string[][] cosmetics = Rows("Design/CSV/CosmeticItems").ToArray();
        foreach (string[] row in Rows("Design/CSV/Characters/CharacterParams"))
        {
            GameObject prefab = EngineHost.NewPrefab(row[1]);
            prefab.AddComponent<Animator>();
            prefab.AddComponent<CharacterLocators>();
            CharacterMapBodyHandler body = Child<CharacterMapBodyHandler>(prefab.transform, "Body");
            body.objectRenderer = body.gameObject.AddComponent<MeshRenderer>();
            Set(body, "lockedMaterial", new Material((Shader)null) { name = "Locked" });
            foreach (NodeLocator locator in Enum.GetValues(typeof(NodeLocator)))
            {
                GameObject node = Node(prefab.transform, locator.ToString());
                node.AddComponent<CharacterLocatorNotifier>().locatorID = locator;
                if (locator == NodeLocator.Cosmetics)
                {
                    foreach (string[] cosmetic in cosmetics.Where(c => c[2] == row[0]))
                    {
                        GameObject mesh = new GameObject(cosmetic[1], typeof(MeshRenderer));
                        mesh.transform.SetParent(node.transform, false);
                        mesh.SetActive(false);
                    }
                }
            }
            EngineHost.RegisterPrefab("Characters/Prefabs/" + row[0] + "/" + row[1], prefab);
        }
    }
}
