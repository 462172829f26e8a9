/*
 * Instantiates a sticker prefab under a parent and clamps the index: negatives use the first
 * prefab, too-large indices the last.
 */
using UnityEngine;

public class StickersHandler : MonoBehaviour
{
    public GameObject[] stickerPrefabs;

    public GameObject GetSticker(int index, Transform parent)
    {
        if (index < 0)
            index = 0;
        if (index < stickerPrefabs.Length)
            return Instantiate(stickerPrefabs[index], parent);

        return Instantiate(stickerPrefabs[stickerPrefabs.Length - 1], parent);
    }
}
