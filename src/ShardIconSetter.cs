/*
 * On Start, looks up a world item's shard count and shows sprites[count-1]; an empty key or a
 * missing state stops early.
 */
using UnityEngine;

public class ShardIconSetter : MonoBehaviour
{
    [SerializeField]
    public string worldItemKey = "world1";
    public SpriteRenderer spriteRenderer;
    public Sprite[] sprites;

    int curIndex = 0;

    private void Start(){        
        if(string.IsNullOrEmpty(worldItemKey)){
            return;
        }       
        
        WorldItemState state = GameStateService.Instance.GetWorldItemStateWithID(worldItemKey);
        
        if(state == null) {
            return;
        }
        curIndex = state.shards;
        // A count of 0, or one larger than the array, leaves the sprite unchanged.
        if(sprites != null && sprites.Length >= curIndex && curIndex > 0){
            spriteRenderer.sprite = sprites[curIndex-1];
        }
    }

}
