/*
 * Runs a stage where four bricks picked up on the street are placed into or taken out of three
 * wall slots, and a button input device checks a key sequence. Each slot handler calls Depression,
 * which either takes back the brick sitting in that slot or places the first brick still held. A
 * correct sequence locks the toolbar and starts the stone-input event. The end of that event marks
 * the stage cleared and lets the escape door open. A wrong sequence of full length shows an error
 * and resets the input.
 */
using EscapeSystem;
using EscapeSystem.ObjReference;
using EscapeSystem.ObjReferenceInterface;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GameStage24 : BaseGameManager
{
    private EscapeSystem.StoneInput.UpStoneInputButton input;
    /// <summary>
    /// The sequence pushed on the input device must equal this four-entry list.
    /// </summary>
    private List<string> answer = new List<string>() { "01", "06", "04", "04" };
    private IObjEvent itemblock;
    /// <summary>
    /// Slots are found by SearchTag, bricks are matched by eventtag, and blockparent records where
    /// a brick returns when it is taken out of a slot.
    /// </summary>
    private List<UpObjEvent> blockpoints = new List<UpObjEvent>();
    private List<UpObjEvent> blocks = new List<UpObjEvent>();
    private Transform blockparent = null;


    protected override IEnumerator IInit()
    {
        yield return StartCoroutine(base.IInit());

        input = GetUpScreen.GetUpObjComponent<EscapeSystem.StoneInput.UpStoneInputButton>("入力装置", string.Empty);
        input.Init(AnswerCheck);
        GetObjStoneInput.SetTweenFinishedEvent(StoneInputEventEnd);

        GetAmbienteLight.SetLightColor("夜");
        // The light starts at the night color and then lerps toward the other named color.
        GetAmbienteLight.LerpLightColor("暁", 0.05f);
        GetAmbienteLight.SetLightIntensity(1.1f);

        itemblock = GetBgObj.GetBgObjEvent("街道", "ブロック");

        blockpoints.Add(GetUpScreen.GetUpObjEvent("壁", "右上"));
        blockpoints.Add(GetUpScreen.GetUpObjEvent("壁", "左下"));
        blockpoints.Add(GetUpScreen.GetUpObjEvent("壁", "右下"));
        blocks.Add(GetUpScreen.GetUpObjEvent("壁", "ブロックEXIT(アイテム)"));
        blocks.Add(GetUpScreen.GetUpObjEvent("壁", "ブロックLAND(アイテム)"));
        blocks.Add(GetUpScreen.GetUpObjEvent("壁", "ブロックLEAF(アイテム)"));
        blocks.Add(GetUpScreen.GetUpObjEvent("壁", "ブロックTELL(アイテム)"));
        // The first brick's parent becomes the home transform for bricks that are removed from
        // slots.
        blockparent = blocks[0].Parent;

        #region オブジェクト参照
        // ブロック
        GetUpScreen.GetUpObj("ブロックEXIT(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ24", "レンガ_EXIT");
        });
        GetUpScreen.GetUpObj("ブロックLAND(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ24", "レンガ_LAND");
        });
        GetUpScreen.GetUpObj("ブロックLEAF(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ24", "レンガ_LEAF");
        });
        GetUpScreen.GetUpObj("ブロックTELL(アイテム)").AddShowEvent(() =>
        {
            TextWindowShow("ステージ24", "レンガ_TELL");
        });
        // 壁
        GetObjReference.GetReference<Wall>().OnShow = () => TextWindowShow("ステージ24", "ブロック壁");
        #endregion
    }

    protected override IEnumerator IFadeEnd()
    {
        yield return StartCoroutine(base.IFadeEnd());
    }

    protected override void EscapeDoorOpen(bool isfirst = true)
    {
        if (!GetBgEffect.IsDoorFire) return;
        base.EscapeDoorOpen();
    }

    private void AnswerCheck(List<string> pushedkey)
    {
        if (pushedkey.ListEqual(answer))
        {
            EventLock(UI.ToolBarType.All, true);
            input.IsAnswer = true;
            CoroutineCommon.Wait(0.5f, () =>
            {
                GetUpScreen.AllClose(false);
                GetObjStoneInput.EventStart();
            });
        }
        else if (pushedkey.Count >= answer.Count)
        {
            input.AllPushed();
            StartCoroutine(IErr());
        }
    }

    private IEnumerator IErr()
    {
        // The input is reset only after the error text has finished.
        yield return TextWindowShow("共通", "不正解");
        input.Err();
    }

    private void StoneInputEventEnd()
    {
        IsCleared = true;
        GetBgEffect.IsDoorFire = true;
        EventLock(UI.ToolBarType.All, false);
    }
    
    #region トリガー
    public void OnGetBlock()
    {
        itemblock.IsActive = false;
        // The street brick yields all four brick items at once.
        GetItem.ItemGet("item_24_bricks_exit", "ブロックEXIT(アイテム)");
        GetItem.ItemGet("item_24_bricks_land", "ブロックLAND(アイテム)");
        GetItem.ItemGet("item_24_bricks_leaf", "ブロックLEAF(アイテム)");
        GetItem.ItemGet("item_24_bricks_tell", "ブロックTELL(アイテム)");
        GetUpScreen.Show(false, "ブロック(アイテム)");
        TextWindowShow("ステージ24", "レンガ");
    }

    public void OnDepressionRT()
    {
        Depression("右上");
    }
    public void OnDepressionLB()
    {
        Depression("左下");
    }
    public void OnDepressionRB()
    {
        Depression("右下");
    }

    /// <summary>
    /// A slot with a child is treated as occupied: the child's SearchTag is matched to a brick's
    /// eventtag, and that brick is hidden, re-parented home, given back as an item and shown. An
    /// empty slot instead receives the first held brick.
    /// </summary>
    private void Depression(string search)
    {
        UpObjEvent blockpoint = blockpoints.Where(point => point.SearchTag == search).FirstOrDefault();

        if (blockpoint != null)
        {
            // Only the first child of the slot is inspected.
            if (blockpoint.CacheTransform.childCount > 0)
            {
                UpObjEvent upobj = blockpoint.CacheTransform.GetChild(0).GetComponent<UpObjEvent>();
                if (upobj != null)
                {
                    UpObjEvent block = blocks.Where(candidate => candidate.eventtag == upobj.SearchTag).FirstOrDefault();
                    if (block != null)
                    {
                        block.IsActive = false;
                        block.Parent = blockparent;

                        // These ids mirror the ones granted in OnGetBlock, so a brick taken back
                        // returns as the same item.
                        string gettag = string.Empty;
                        if (block.eventtag == "ブロックEXIT(アイテム)") gettag = "item_24_bricks_exit";
                        else if (block.eventtag == "ブロックLAND(アイテム)") gettag = "item_24_bricks_land";
                        else if (block.eventtag == "ブロックLEAF(アイテム)") gettag = "item_24_bricks_leaf";
                        else if (block.eventtag == "ブロックTELL(アイテム)") gettag = "item_24_bricks_tell";

                        GetItem.ItemGet(gettag, block.eventtag);

                        GetUpScreen.Show(block.eventtag);
                    }
                }
            }
            else
            {
                // Held bricks are checked in the fixed order EXIT, LAND, LEAF, TELL, so a player
                // holding LAND and TELL places LAND first.
                string upobjtag = string.Empty;
                if (Session.GetBoolean("ブロックEXIT(アイテム)", false)) upobjtag = "ブロックEXIT(アイテム)";
                else if (Session.GetBoolean("ブロックLAND(アイテム)", false)) upobjtag = "ブロックLAND(アイテム)";
                else if (Session.GetBoolean("ブロックLEAF(アイテム)", false)) upobjtag = "ブロックLEAF(アイテム)";
                else if (Session.GetBoolean("ブロックTELL(アイテム)", false)) upobjtag = "ブロックTELL(アイテム)";

                UpObjEvent block = blocks.Where(candidate => candidate.eventtag == upobjtag).FirstOrDefault();
                if (block != null)
                {
                    // The brick is moved into the slot, centered at the slot's origin, shown, and
                    // its item is consumed.
                    block.Parent = blockpoint.CacheTransform;
                    block.LocalPosition = Vector3.zero;
                    block.IsActive = true;
                    GetItem.ItemUsed(block.eventtag);
                }
            }
        }
    }
    #endregion
}
