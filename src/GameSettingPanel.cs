/*
 * Connects each settings text box in the scene to a handler that turns the typed text into a
 * number and pushes it into the running game. Binding runs once from Start: each box is found by
 * object name, given a fresh end-edit event, and tied to its own Submit method. Each Submit method
 * parses the text with int.Parse or float.Parse. It then writes the value through a setter or
 * field on GameDirector.Instance (playgroundSetting, stage, stagestage, touchController), or on
 * the BlackBox component of the "StageManager" object. Parse and lookup failures inside a handler
 * are caught and logged, so a rejected entry leaves the previous value in place.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds no state of its own; every value it edits lives on other objects, and it only relays text
/// from the UI into them.
/// </summary>
public class GameSettingPanel : MonoBehaviour
{
    /// <summary>
    /// Unity calls Start once before the first frame update, so the handlers are bound after the
    /// objects in the loaded scene exist and can be found by name.
    /// </summary>
    void Start()
    {
        SettingPanelRegistHandler();
    }

    /// <summary>
    /// Looks up every input field by exact GameObject name and binds each to one handler.
    /// GameObject.Find returns null for an absent or inactive object, and calling GetComponent on
    /// that null throws. Nothing here catches it, so the first missing name ends the method and
    /// every field after it in this list stays unbound.
    /// </summary>
    void SettingPanelRegistHandler()
    {
        //cell
        InputField inputField_secondField = GameObject.Find("InputField_cell").GetComponent<InputField>();
        // Each field gets its own new SubmitEvent with a single listener; the string the listener
        // receives is the field's full text at the moment editing ends.
        InputField.SubmitEvent submitEvent_cell = new InputField.SubmitEvent();
        submitEvent_cell.AddListener(SubmitCell);
        // Assigning onEndEdit replaces the event object, so listeners set on that field
        // beforehand, for example in the Inspector, no longer fire. Unity raises onEndEdit when
        // the user submits or the field loses focus, so a value is applied once per edit, not per
        // keystroke.
        inputField_secondField.onEndEdit = submitEvent_cell;

        //columns
        InputField inputField_columns = GameObject.Find("InputField_columns").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_columns = new InputField.SubmitEvent();
        submitEvent_columns.AddListener(SubmitColumns);
        inputField_columns.onEndEdit = submitEvent_columns;
        
        //rows
        InputField inputField_rows = GameObject.Find("InputField_rows").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_rows = new InputField.SubmitEvent();
        submitEvent_rows.AddListener(SubmitRows);
        inputField_rows.onEndEdit = submitEvent_rows;

        //lefttopX
        InputField inputField_LTX = GameObject.Find("InputField_LTX").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_LTX = new InputField.SubmitEvent();
        submitEvent_LTX.AddListener(SubmitLTX);
        inputField_LTX.onEndEdit = submitEvent_LTX;

        //lefttopY
        InputField inputField_LTY = GameObject.Find("InputField_LTY").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_LTY = new InputField.SubmitEvent();
        submitEvent_LTY.AddListener(SubmitLTY);
        inputField_LTY.onEndEdit = submitEvent_LTY;
        ////////////////////////////////////////////////////////
        ///stage////////////////////////////////////////////////

        //balls
        InputField inputField_balls = GameObject.Find("InputField_balls").GetComponent<InputField>();
        // Balls is the only stage value whose handler chooses between two targets based on the
        // game mode; see SubmitBalls.
        InputField.SubmitEvent submitEvent_balls = new InputField.SubmitEvent();
        submitEvent_balls.AddListener(SubmitBalls);
        inputField_balls.onEndEdit = submitEvent_balls;

        //minv
        InputField inputField_minV = GameObject.Find("InputField_minV").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_minV = new InputField.SubmitEvent();
        submitEvent_minV.AddListener(SubmitMinV);
        inputField_minV.onEndEdit = submitEvent_minV;

        //maxv
        InputField inputField_maxV = GameObject.Find("InputField_maxV").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_maxV = new InputField.SubmitEvent();
        submitEvent_maxV.AddListener(SubmitMaxV);
        inputField_maxV.onEndEdit = submitEvent_maxV;

        //ball radius
        InputField inputField_radiusBall = GameObject.Find("InputField_radiusBall").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_ballRadius = new InputField.SubmitEvent();
        submitEvent_ballRadius.AddListener(SubmitBallRadius);
        inputField_radiusBall.onEndEdit = submitEvent_ballRadius;

        //brick radius
        InputField inputField_radiusBrick = GameObject.Find("InputField_radiusBrick").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_radiusBrick = new InputField.SubmitEvent();
        submitEvent_radiusBrick.AddListener(SubmitBrickRadius);
        inputField_radiusBrick.onEndEdit = submitEvent_radiusBrick;

        //interval
        InputField inputField_interval = GameObject.Find("InputField_interval").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_interval = new InputField.SubmitEvent();
        submitEvent_interval.AddListener(SubmitInterval);
        inputField_interval.onEndEdit = submitEvent_interval;

        //stage
        InputField inputField_stage = GameObject.Find("InputField_stage").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_stage = new InputField.SubmitEvent();
        submitEvent_stage.AddListener(SubmitStage);
        inputField_stage.onEndEdit = submitEvent_stage;

        ////////////////////////////////////////////////////////
        ///guide////////////////////////////////////////////////

        //guide length
        InputField inputField_guide = GameObject.Find("InputField_guide").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_guide = new InputField.SubmitEvent();
        submitEvent_guide.AddListener(SubmitGuideLength);
        inputField_guide.onEndEdit = submitEvent_guide;

        //guide minAngle
        InputField inputField_angle = GameObject.Find("InputField_angle").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_angle = new InputField.SubmitEvent();
        submitEvent_angle.AddListener(SubmitGuideMinAngle);
        inputField_angle.onEndEdit = submitEvent_angle;

        //guide bound
        InputField inputField_bound = GameObject.Find("InputField_bound").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_bound = new InputField.SubmitEvent();
        submitEvent_bound.AddListener(SubmitGuideBound);
        inputField_bound.onEndEdit = submitEvent_bound;

        //guide sensitive
        InputField inputField_sensitive = GameObject.Find("InputField_sensitive").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_sensitive = new InputField.SubmitEvent();
        submitEvent_sensitive.AddListener(SubmitGuideSensitive);
        inputField_sensitive.onEndEdit = submitEvent_sensitive;

        ////////////////////////////////////////////////////////
        ///blacbox generate/////////////////////////////////////

        //brickBlock Bnd Low
        InputField inputField_brickBlock_bnd_low = GameObject.Find("InputField_genBrick_bnd_low").GetComponent<InputField>();
        // The brick-generation inputs from here on write to the BlackBox component instead of
        // GameDirector, and their handlers call Test() after each write.
        InputField.SubmitEvent submitEvent_brickBlock_bnd_low = new InputField.SubmitEvent();
        submitEvent_brickBlock_bnd_low.AddListener(SubmitProbGenBrickBndLow);
        inputField_brickBlock_bnd_low.onEndEdit = submitEvent_brickBlock_bnd_low;
        //brickBlock Prob Low
        InputField inputField_brickBlock_prob_low = GameObject.Find("InputField_genBrick_prob_low").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_brickBlock_prob_low = new InputField.SubmitEvent();
        submitEvent_brickBlock_prob_low.AddListener(SubmitProbGenBrickProbLow);
        inputField_brickBlock_prob_low.onEndEdit = submitEvent_brickBlock_prob_low;

        //brickBlock Bnd High
        InputField inputField_brickBlock_bnd_high = GameObject.Find("InputField_genBrick_bnd_high").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_brickBlock_bnd_high = new InputField.SubmitEvent();
        submitEvent_brickBlock_bnd_high.AddListener(SubmitProbGenBrickBndHigh);
        inputField_brickBlock_bnd_high.onEndEdit = submitEvent_brickBlock_bnd_high;
        //brickBlock Prob High
        InputField inputField_brickBlock_prob_high = GameObject.Find("InputField_genBrick_prob_high").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_brickBlock_prob_high = new InputField.SubmitEvent();
        submitEvent_brickBlock_prob_high.AddListener(SubmitProbGenBrickProbHigh);
        inputField_brickBlock_prob_high.onEndEdit = submitEvent_brickBlock_prob_high;

        //brick 2x
        InputField inputField_2x_bnd = GameObject.Find("InputField_2x_bnd").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_2x_bnd = new InputField.SubmitEvent();
        submitEvent_2x_bnd.AddListener(SubmitProb2xBrickBnd);
        inputField_2x_bnd.onEndEdit = submitEvent_2x_bnd;

        // Bound and probability inputs come in pairs, and each half has its own field and handler,
        // so changing one leaves the other as it was.
        InputField inputField_2x_prob = GameObject.Find("InputField_2x_prob").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_2x_prob = new InputField.SubmitEvent();
        submitEvent_2x_prob.AddListener(SubmitProb2xBrickProb);
        inputField_2x_prob.onEndEdit = submitEvent_2x_prob;

        //brick 1.5x
        InputField inputField_15x_bnd = GameObject.Find("InputField_15x_bnd").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_15x_bnd = new InputField.SubmitEvent();
        submitEvent_15x_bnd.AddListener(SubmitProb15xBrickBnd);
        inputField_15x_bnd.onEndEdit = submitEvent_15x_bnd;

        InputField inputField_15x_prob = GameObject.Find("InputField_15x_prob").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_15x_prob = new InputField.SubmitEvent();
        submitEvent_15x_prob.AddListener(SubmitProb15xBrickProb);
        inputField_15x_prob.onEndEdit = submitEvent_15x_prob;

        //item ball
        InputField inputField_genItemBall = GameObject.Find("InputField_genItemBall").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_genItemBall = new InputField.SubmitEvent();
        submitEvent_genItemBall.AddListener(SubmitProbItemBall);
        inputField_genItemBall.onEndEdit = submitEvent_genItemBall;

        //item etc
        InputField inputField_genItemETC = GameObject.Find("InputField_genItemETC").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_genItemETC = new InputField.SubmitEvent();
        submitEvent_genItemETC.AddListener(SubmitProbItemETC);
        inputField_genItemETC.onEndEdit = submitEvent_genItemETC;

        //item bounce
        InputField inputField_itemBounce = GameObject.Find("InputField_itemBounce").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemBounce = new InputField.SubmitEvent();
        submitEvent_itemBounce.AddListener(SubmitProbItemBounce);
        inputField_itemBounce.onEndEdit = submitEvent_itemBounce;

        //item cross
        InputField inputField_itemCross = GameObject.Find("InputField_itemCross").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemCross = new InputField.SubmitEvent();
        submitEvent_itemCross.AddListener(SubmitProbItemCross);
        inputField_itemCross.onEndEdit = submitEvent_itemCross;

        //item double
        InputField inputField_itemDouble = GameObject.Find("InputField_itemDouble").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemDouble = new InputField.SubmitEvent();
        submitEvent_itemDouble.AddListener(SubmitProbItemDouble);
        inputField_itemDouble.onEndEdit = submitEvent_itemDouble;

        //item hole Low
        InputField inputField_itemHole_low = GameObject.Find("InputField_itemHole_low").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemHole_low = new InputField.SubmitEvent();
        submitEvent_itemHole_low.AddListener(SubmitProbItemHoleLow);
        inputField_itemHole_low.onEndEdit = submitEvent_itemHole_low;

        //item hole High
        InputField inputField_itemHole_high = GameObject.Find("InputField_itemHole_high").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemHole_high = new InputField.SubmitEvent();
        submitEvent_itemHole_high.AddListener(SubmitProbItemHoleHigh);
        inputField_itemHole_high.onEndEdit = submitEvent_itemHole_high;

        //item hole Bound
        InputField inputField_itemHole_bound = GameObject.Find("InputField_itemHole_bound").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemHole_bound = new InputField.SubmitEvent();
        submitEvent_itemHole_bound.AddListener(SubmitProbItemHoleBound);
        inputField_itemHole_bound.onEndEdit = submitEvent_itemHole_bound;

        //item random
        InputField inputField_itemRandon = GameObject.Find("InputField_itemRandom").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemRandom = new InputField.SubmitEvent();
        submitEvent_itemRandom.AddListener(SubmitProbItemRandom);
        inputField_itemRandon.onEndEdit = submitEvent_itemRandom;

        //item boom
        InputField inputField_itemBoom = GameObject.Find("InputField_itemBoom").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_itemBoom = new InputField.SubmitEvent();
        submitEvent_itemBoom.AddListener(SubmitProbItemBoom);
        inputField_itemBoom.onEndEdit = submitEvent_itemBoom;

        //unknown brick
        InputField inputField_unknownBrick = GameObject.Find("InputField_unknownBrick").GetComponent<InputField>();
        InputField.SubmitEvent submitEvent_unknownBrick = new InputField.SubmitEvent();
        submitEvent_unknownBrick.AddListener(SubmitProbUnknownBrick);
        inputField_unknownBrick.onEndEdit = submitEvent_unknownBrick;
    }

    /// <summary>
    /// Converts the cell text to a float and passes it to playgroundSetting.setLengthOfCell; any
    /// clamping or validation is left to that setter.
    /// </summary>
    void SubmitCell(string arg0)
    {
        try
        {
            // float.Parse uses the current culture's number format and accepts a sign, an exponent
            // and surrounding whitespace. Where the period is the decimal separator, "1e1" gives
            // 10 and " 0.5 " gives 0.5. An empty field throws FormatException, which the catch
            // below absorbs.
            float val = float.Parse(arg0);
            GameDirector.Instance.playgroundSetting.setLengthOfCell(val);
        }
        catch (Exception ex)
        {
            // Failures only reach the log. The input field keeps showing the rejected text while
            // the setting keeps its old value, so the two can disagree until the next valid entry.
            Debug.Log(ex);
        }
    }
    /// <summary>
    /// int.Parse rejects anything with a fraction: "12" gives 12, but "12.0" or "12.5" throws
    /// FormatException and no column count is sent. A negative such as "-3" parses and is passed on
    /// unchecked.
    /// </summary>
    void SubmitColumns(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameDirector.Instance.playgroundSetting.setColumns(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitRows(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameDirector.Instance.playgroundSetting.setRows(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitLTX(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.playgroundSetting.setPositionLeftTopX(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitLTY(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.playgroundSetting.setPositionLeftTopY(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// In "stage" mode the ball count goes to stagestage; in any other mode, including a null
    /// GameMode, it goes to stage. No other handler checks the mode, and the other stage handlers
    /// always write to stage.
    /// </summary>
    void SubmitBalls(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            // String equality is exact and case-sensitive, so "Stage" takes the else branch.
            if (GameDirector.Instance.GameMode == "stage")
            {
                GameDirector.Instance.stagestage.setBalls(val);
            }
            else
            {
                GameDirector.Instance.stage.setBalls(val);
            }
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Min and max speed are set independently, and nothing here checks that min stays below max.
    /// Entering 8 for min while max is 5 is passed through as given.
    /// </summary>
    void SubmitMinV(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.setMinV(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitMaxV(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            // Like min speed, the max is forwarded without comparison to the other bound.
            GameDirector.Instance.stage.setMaxV(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitBallRadius(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            // Radius values go to the stage setters as typed; a zero or negative radius is not
            // rejected here.
            GameDirector.Instance.stage.setBallRadius(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitBrickRadius(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.setBrickRadius(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    /// <summary>
    /// The interval is parsed as a float, so fractional values like "0.05" are accepted and
    /// forwarded to setShootInterval.
    /// </summary>
    void SubmitInterval(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.setShootInterval(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    /// <summary>
    /// The stage number is an integer: "10" calls setStage(10). Text beyond int range, such as
    /// "2147483648", throws OverflowException and is only logged.
    /// </summary>
    void SubmitStage(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameDirector.Instance.stage.setStage(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// All four guide handlers target touchController; only the bound is parsed as an int, the
    /// others as floats.
    /// </summary>
    void SubmitGuideLength(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.touchController.setGuideLength(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitGuideMinAngle(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.touchController.setGuideMinAngle(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    /// <summary>
    /// Bound is read with int.Parse, so "3" works but "3.0" is rejected, unlike the neighbouring
    /// guide fields.
    /// </summary>
    void SubmitGuideBound(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameDirector.Instance.touchController.setGuideBound(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitGuideSensitive(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            // Sensitivity is forwarded unchanged; for example, "0.8" calls
            // setGuideSensitive(0.8f).
            GameDirector.Instance.touchController.setGuideSensitive(val);
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    //Brick generate setting

    void SubmitProbGenBrickBndLow(string arg0)
    {
        // Each BlackBox handler looks up "StageManager" twice, once for the write and once for
        // Test(). If the object or its BlackBox component is absent, the resulting
        // NullReferenceException lands in the same catch as a parse error.
        try
        {
            int val = int.Parse(arg0);
            // The write comes first, so Test() is called only after the new value is in place; if
            // the parse or the write throws, Test() is skipped.
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICK_BOUND_LOW = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitProbGenBrickProbLow(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICK_PROB_LOW = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProbGenBrickBndHigh(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICK_BOUND_HIGH = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitProbGenBrickProbHigh(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICK_PROB_HIGH = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProb2xBrickBnd(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            // The 2x and 1.5x pairs follow the same pattern: the bound is parsed as an int, the
            // probability as a float, and each write is followed by Test().
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICKX2_BOUND = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitProb2xBrickProb(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICKX2_PROB = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProb15xBrickBnd(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICKX15_BOUND = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitProb15xBrickProb(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_BRICKX15_PROB = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// The item and unknown-brick probabilities are plain fields on stage, set directly with no
    /// setter and no follow-up call, so any later read sees the new value. There is no range check,
    /// so "1.5" or "-0.2" is stored as typed.
    /// </summary>
    void SubmitProbItemBall(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.GEN_ITEMBALL_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitProbItemETC(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.GEN_ITEMETC_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Bounce, cross, double, random and boom each have their own field; nothing here makes them
    /// add up to any total.
    /// </summary>
    void SubmitProbItemBounce(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.ITEMETC_BOUNCE_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProbItemCross(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.ITEMETC_CROSS_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProbItemDouble(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.ITEMETC_DOUBLE_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// The hole settings are a low-level probability, a high-level probability and an integer
    /// bound, all written to BlackBox and each followed by Test().
    /// </summary>
    void SubmitProbItemHoleLow(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            // The assignment and Test() share the try block, so a missing "StageManager" or
            // BlackBox surfaces as a logged exception rather than stopping the panel.
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_ITEM_HOLE_PROB_LOW_LEVEL = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    void SubmitProbItemHoleHigh(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_ITEM_HOLE_PROB_HIGH_LEVEL= val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
    /// <summary>
    /// The hole bound uses int.Parse, so it needs a whole number, while its two probability
    /// partners accept decimals.
    /// </summary>
    void SubmitProbItemHoleBound(string arg0)
    {
        try
        {
            int val = int.Parse(arg0);
            GameObject.Find("StageManager").GetComponent<BlackBox>().SPAWN_ITEM_HOLE_BOUND = val;
            GameObject.Find("StageManager").GetComponent<BlackBox>().Test();
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProbItemRandom(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.ITEMETC_RANDOM_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    void SubmitProbItemBoom(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.ITEMETC_BOOM_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }

    /// <summary>
    /// Like the other stage probability fields, this stores the float as typed; for example, "0.25"
    /// sets BRICK_UNKNOWN_PROB to 0.25.
    /// </summary>
    void SubmitProbUnknownBrick(string arg0)
    {
        try
        {
            float val = float.Parse(arg0);
            GameDirector.Instance.stage.BRICK_UNKNOWN_PROB = val;
        }
        catch (Exception ex)
        {
            Debug.Log(ex);
        }
    }
}
