/*
 * Binds named InputFields and Toggles in the scene to live game settings held on GameDirector's
 * playground, stage and touch controller, and to the static ScoreFor99Balls fields. Start builds
 * one InputActionUnit per scene object name, hooks each found control's end-edit or value-changed
 * event to a wrapper, and points inputValues at the shared GameDirector.setting99Balls dictionary.
 * Each accepted edit is parsed, applied, and recorded under the object name. On the first Update
 * the recorded strings are replayed through the same wrappers, so a panel created later reapplies
 * earlier edits. From then on, every three seconds, placeholders and toggles are refreshed from
 * the live values.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIGameSettingPanel99Balls : MonoBehaviour
{
    /// <summary>
    /// Name of the child object that holds an InputField's placeholder Text. It is looked up with
    /// transform.Find, so it must be a direct child with exactly this name.
    /// </summary>
    const string STR_PLACEHOLDER = "Placeholder";


    /// <summary>
    /// Maps a scene object name to the last text that was accepted for it. After Start it is the
    /// same dictionary instance as GameDirector.setting99Balls, so its entries outlive this
    /// component.
    /// </summary>
    Dictionary<string, string> inputValues;
    /// <summary>
    /// False until RestoreEditValues has finished one pass. It makes the restore run once and keeps
    /// UpdatePlaceHolder idle until then.
    /// </summary>
    bool bRestored;

    /// <summary>
    /// Keyed by scene object name. The same key is passed to GameObject.Find and used as the key
    /// into inputValues.
    /// </summary>
    Dictionary<string, InputActionUnit> inputListeners = new Dictionary<string, InputActionUnit>();

    /// <summary>
    /// Callbacks for one control. SetValue parses a string and applies it to the game; GetValue and
    /// GetToggleValue copy the live value back into the UI. The two wrappers are built in
    /// RegistInputListeners and are also called by RestoreEditValues.
    /// </summary>
    public class InputActionUnit
    {
        /// <summary>
        /// Assigned only when the named object carries an InputField; it stays null for toggles and
        /// for objects that were not found.
        /// </summary>
        public UnityEngine.Events.UnityAction<string> SetValueWrapper;
        public UnityEngine.Events.UnityAction<string> SetValue;
        public UnityEngine.Events.UnityAction<Text> GetValue;
        public UnityEngine.Events.UnityAction<Toggle> GetToggleValue;
        /// <summary>
        /// Assigned only when the named object carries a Toggle and no InputField.
        /// </summary>
        public UnityEngine.Events.UnityAction<bool> SetValueWrapperBool;
        public UnityEngine.Events.UnityAction<bool> SetToggleValue;
    }
    /// <summary>
    /// Starts at 3 so the first Update already passes the threshold: 3 + 0.016 = 3.016 &gt; 3, so
    /// placeholders are filled on the first frame, right after the restore pass in that same
    /// Update.
    /// </summary>
    float accTime = 3;

    void Start()
    {
        // The dictionary must be filled before RegistInputListeners walks it. Dictionary.Add
        // throws if a name is added twice, so each name may appear in only one block.
        MakeInputListeners();
        RegistInputListeners();

        // Created the first time only; later instances of the panel reuse the dictionary that is
        // already there.
        if(GameDirector.setting99Balls == null)
        {
            GameDirector.setting99Balls = new Dictionary<string, string>();
        }
        // The wrappers read the inputValues field when they run, not when they are built, so they
        // see this assignment even though they were registered above.
        inputValues = GameDirector.setting99Balls;
    }

    void Update()
    {
        // After the first frame this returns at once because bRestored is set.
        RestoreEditValues();

        accTime += Time.deltaTime;

        // Once more than three seconds have accumulated, the counter is reset to zero and all
        // placeholders and toggles are refreshed.
        if (accTime > 3f)
        {
            accTime = 0;
            UpdatePlaceHolder();
        }
    }

    /// <summary>
    /// Attaches a wrapper to each control found by name. An InputField takes precedence; a Toggle
    /// is used only when the object has no InputField.
    /// </summary>
    void RegistInputListeners()
    {
        foreach (var kv in inputListeners)
        {
            // GameObject.Find returns only active objects. A name that is missing or inactive is
            // logged and skipped, and its wrappers stay null.
            var target = GameObject.Find(kv.Key);
            if (target == null)
            {
                Debug.Log("RegistInputListener Failed: not found name'" + kv.Key + "'");
                continue;
            }

            var inp = target.GetComponent<InputField>();
            if (inp != null)
            {
                // An empty string is ignored, so clearing a field keeps the current setting and
                // its stored text. SetValue runs before the text is stored, so when parsing or
                // applying throws, the catch logs the exception and nothing is recorded.
                kv.Value.SetValueWrapper = (arg0) =>
                {
                    try
                    {
                        if (arg0.Length == 0)
                        {
                            return;
                        }

                        kv.Value.SetValue(arg0);
                        // Remove followed by Add overwrites the entry; Add alone would throw when
                        // the key already exists.
                        inputValues.Remove(kv.Key);
                        inputValues.Add(kv.Key, arg0);
                    }
                    catch (System.Exception e)
                    {
                        Debug.Log(e);
                    }
                };

                // A fresh SubmitEvent replaces the field's onEndEdit event, so it carries only
                // this listener and none of the listeners from the previous event object.
                InputField.SubmitEvent submitEvent = new InputField.SubmitEvent();
                submitEvent.AddListener(kv.Value.SetValueWrapper);
                inp.onEndEdit = submitEvent;
            }
            else
            {
                var toggle = target.GetComponent<Toggle>();
                if (toggle != null)
                {
                    // The bool travels as its ToString form, "True" or "False", which bool.Parse
                    // reads back in SetValue and during the restore pass.
                    kv.Value.SetValueWrapperBool = (arg0) =>
                    {
                        try
                        {
                            // Any exception from SetValue, including from StartGame, is caught and
                            // logged below, and the value is then not recorded.
                            kv.Value.SetValue(arg0.ToString());
                            inputValues.Remove(kv.Key);
                            inputValues.Add(kv.Key, arg0.ToString());
                        }
                        catch (System.Exception e)
                        {
                            Debug.Log(e);
                        }
                    };

                    Toggle.ToggleEvent toggleEvent = new Toggle.ToggleEvent();
                    toggleEvent.AddListener(kv.Value.SetValueWrapperBool);
                    toggle.onValueChanged = toggleEvent;
                }
            }
        }
    }

    /// <summary>
    /// Runs one pass on the first Update: replays each stored value through its wrapper and then
    /// shows the live value in the control. Objects that cannot be found or that lack a usable
    /// component are logged and skipped.
    /// </summary>
    void RestoreEditValues()
    {
        if (bRestored)
        {
            return;
        }

        foreach (var kv in inputListeners)
        {
            var target = GameObject.Find(kv.Key);
            if (target == null)
            {
                Debug.Log("SettingUI RestoreEditValues Failed: not found name'" + kv.Key + "'");
                continue;
            }

            var inp = target.GetComponent<InputField>();

            if (inp != null)
            {
                string val = null;
                // Only names that already hold a stored value are replayed. The wrapper stores the
                // same text again, and many of the setters call StartGame(false), so one restart
                // can happen for each replayed brick or item setting.
                if(inputValues.TryGetValue(kv.Key, out val))
                {
                    kv.Value.SetValueWrapper(val);
                }

                // The placeholder is shown while the field is empty, so writing the live value
                // into it shows the current setting without filling in the input text.
                var placeHolder = target.transform.Find(STR_PLACEHOLDER);
                if (placeHolder != null)
                {
                    var placeHolderText = placeHolder.GetComponent<Text>();
                    if(placeHolderText != null)
                    {
                        kv.Value.GetValue(placeHolderText);
                        // The continue skips the failure log below; that log is reached only when
                        // neither a placeholder Text nor a Toggle was found.
                        continue;
                    }
                }
            }
            else
            {
                var toggle = target.GetComponent<Toggle>();

                if (toggle != null)
                {
                    string val = null;
                    if (inputValues.TryGetValue(kv.Key, out val))
                    {
                        // bool.Parse is called here outside the wrapper's try block, on the text
                        // the wrapper stored earlier.
                        kv.Value.SetValueWrapperBool(bool.Parse(val));
                    }

                    // Assigning isOn raises onValueChanged when the value changes, which runs
                    // SetValueWrapperBool again and records the new value.
                    kv.Value.GetToggleValue(toggle);
                    continue;
                }
            }

            Debug.Log("SettingUI RestoreEditValues Failed: not found component for'" + kv.Key + "'");
        }


        // Set even when some entries failed, so missing objects are not retried on later frames.
        bRestored = true;
    }

    /// <summary>
    /// Uses the same lookup as RestoreEditValues but replays nothing; it only copies live values
    /// into placeholders and toggles.
    /// </summary>
    void UpdatePlaceHolder()
    {
        if (!bRestored)
        {
            return;
        }

        foreach (var kv in inputListeners)
        {
            var target = GameObject.Find(kv.Key);
            if (target == null)
            {
                Debug.Log("SettingUI UpdatePlaceHolder Failed: not found name'" + kv.Key + "'");
                continue;
            }

            var inp = target.GetComponent<InputField>();

            if (inp != null)
            {
                var placeHolder = target.transform.Find(STR_PLACEHOLDER);
                if(placeHolder != null)
                {
                    var placeHolderText = placeHolder.GetComponent<Text>();
                    if(placeHolderText != null)
                    {
                        kv.Value.GetValue(placeHolderText);
                        continue;
                    }
                }
            }
            else
            {
                var toggle = target.GetComponent<Toggle>();

                if (toggle != null)
                {
                    // This can raise onValueChanged in the same way as during the restore pass, if
                    // the live value differs from the toggle's current state.
                    kv.Value.GetToggleValue(toggle);
                    continue;
                }
            }

            Debug.Log("SettingUI UpdatePlaceHolder Failed: not found component for'" + kv.Key + "'");
        }
    }

    /// <summary>
    /// Each group adds its entries to inputListeners; the toggle group adds entries only in
    /// challenge mode.
    /// </summary>
    void MakeInputListeners()
    {
        MakeInputListenerData_Playground();
        MakeInputListenerData_BallsNBricks();
        MakeInputListenerData_Guideline();
        MakeInputListenerData_ProbBrick();
        MakeInputListenerData_ProbBrickItem();
        MakeInputListenerData_Score99Balls();
        MakeInputListenerData_Toggles();
    }

    void MakeInputListenerData_Playground()
    {
        {
            string name = "InputField_columns";
            // Each block follows one pattern: the object name is the key, SetValue parses the text
            // and calls a setter, and GetValue prints the current value into a Text.
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                // int.Parse throws on text that is not an integer, such as "3.5"; the wrapper
                // catches it, so the setting stays unchanged.
                int val = int.Parse(arg0);
                GameDirector.Instance.playgroundSetting.setColumns(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.playgroundSetting.countOfColumns.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_rows";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                GameDirector.Instance.playgroundSetting.setRows(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.playgroundSetting.countOfRows.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_cell";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.playgroundSetting.setLengthOfCell(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.playgroundSetting.lengthOfCell.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            // The X and Y of the left-top position are edited in separate fields, each through its
            // own setter.
            string name = "InputField_LTX";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.playgroundSetting.setPositionLeftTopX(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.playgroundSetting.positionLeftTop.x.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_LTY";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                // Was setPositionLeftTopX: the LTY field moved the board sideways.
                GameDirector.Instance.playgroundSetting.setPositionLeftTopY(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.playgroundSetting.positionLeftTop.y.ToString();
            };
            inputListeners.Add(name, listener);
        }
    }


    /// <summary>
    /// Ball count, ball velocities, radii, shooting interval and stage number on the stage object.
    /// </summary>
    void MakeInputListenerData_BallsNBricks()
    {
        {
            string name = "InputField_balls";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                // The mode decides which initial-count field takes the value: "99balls" writes the
                // 99-balls count and any other mode writes the image-mode count. setBalls then
                // applies the count in both cases.
                int count = int.Parse(arg0);
                if (GameDirector.Instance.GameMode == "99balls")
                {
                    GameDirector.Instance.stage99balls.INIT_COUNT_BALLS_99BALLS = count;
                }
                else
                {
                    GameDirector.Instance.stage99balls.INIT_COUNT_BALLS_IMAGEMODE = count;
                }
                GameDirector.Instance.stage99balls.setBalls(count);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.countOfBalls.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_minV";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.setMinV(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.MinVelocityOfBalls.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_maxV";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.setMaxV(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.MaxVelocityOfBalls.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_radiusBall";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.setBallRadius(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.radiusOfBall.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_radiusBrick";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.setBrickRadius(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.radiusOfBrick.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_interval";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.setShootInterval(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.interval.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            // The field shows a stage number counted from 1, while the stored index counts from 0.
            string name = "InputField_stage";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                // Example: typing 5 stores index 4 into the mode's max stage index and into
                // currentImageModeStageIndex, and GetValue then shows 4 + 1 = 5.
                int val = int.Parse(arg0);
                // In "brickart" mode the brick-art limit is changed; in every other mode the
                // challenge limit is changed.
                if (GameDirector.Instance.GameMode == "brickart")
                {
                    GameDirector.Instance.asset.BrickArtMaxStageIndex = val - 1;
                }
                else
                {
                    GameDirector.Instance.asset.ChallengeMaxStageIndex = val - 1;
                }
                GameDirector.Instance.stage99balls.currentImageModeStageIndex = val - 1;
            };
            listener.GetValue = (obj) =>
            {
                obj.text = (GameDirector.Instance.stage99balls.currentImageModeStageIndex + 1).ToString();
            };
            inputListeners.Add(name, listener);
        }

    }


    /// <summary>
    /// Guide length, minimum shooting angle, bounce count and move sensitivity on the touch
    /// controller.
    /// </summary>
    void MakeInputListenerData_Guideline()
    {
        {
            string name = "InputField_guide";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.touchController.setGuideLength(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.touchController.lengthOfGuide.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_angle";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.touchController.setGuideMinAngle(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.touchController.angleOfShootLimit.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_bound";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                GameDirector.Instance.touchController.setGuideBound(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.touchController.numberOfGuideBound.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_sensitive";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.touchController.setGuideSensitive(val);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.touchController.moveSensitive.ToString();
            };
            inputListeners.Add(name, listener);
        }


    }

    /// <summary>
    /// Line range, probability and duration values for brick generation. Each setter writes a stage
    /// field and then calls StartGame(false), so every accepted edit restarts the game with the new
    /// values.
    /// </summary>
    void MakeInputListenerData_ProbBrick()
    {
        {
            string name = "InputField_genBrick_first_line";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                // The field is written before the restart, so StartGame sees the new value.
                GameDirector.Instance.stage99balls.GEN_BRICK_FIRST_LINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.GEN_BRICK_FIRST_LINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_genBrick_last_line";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                GameDirector.Instance.stage99balls.GEN_BRICK_LAST_LINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.GEN_BRICK_LAST_LINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_genBrick_prob_inline";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.GEN_BRICK_PROB_INLINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.GEN_BRICK_PROB_INLINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_genBrick_prob_lastline";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.GEN_BRICK_PROB_LASTLINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.GEN_BRICK_PROB_LASTLINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_genBrick_dur_inline";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                GameDirector.Instance.stage99balls.DURATION_BRICK_INLINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.DURATION_BRICK_INLINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_genBrick_dur_lastline";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                GameDirector.Instance.stage99balls.DURATION_BRICK_LASTLINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.DURATION_BRICK_LASTLINE.ToString();
            };
            inputListeners.Add(name, listener);
        }


    }

    /// <summary>
    /// Probabilities for spawning 'ETC' items, per line type and per item kind. Like the brick
    /// settings, each accepted value triggers StartGame(false).
    /// </summary>
    void MakeInputListenerData_ProbBrickItem()
    {
        {
            string name = "InputField_genItemETC_inline";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.GEN_ITEMETC_PROB_INLINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.GEN_ITEMETC_PROB_INLINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_genItemETC_lastline";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.GEN_ITEMETC_PROB_LASTLINE = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.GEN_ITEMETC_PROB_LASTLINE.ToString();
            };
            inputListeners.Add(name, listener);
        }

        #region // item'ETC' type

        {
            string name = "InputField_itemBounce";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.ITEMETC_BOUNCE_PROB = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.ITEMETC_BOUNCE_PROB.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_itemCross";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.ITEMETC_CROSS_PROB = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.ITEMETC_CROSS_PROB.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_itemDouble";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.ITEMETC_DOUBLE_PROB = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.ITEMETC_DOUBLE_PROB.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_itemRandom";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.ITEMETC_RANDOM_PROB = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.ITEMETC_RANDOM_PROB.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_itemHole";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                float val = float.Parse(arg0);
                GameDirector.Instance.stage99balls.ITEMETC_HOLE_PROB = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetValue = (obj) =>
            {
                obj.text = GameDirector.Instance.stage99balls.ITEMETC_HOLE_PROB.ToString();
            };
            inputListeners.Add(name, listener);
        }
        #endregion
    }

    /// <summary>
    /// Score values are static fields on ScoreFor99Balls. These setters do not restart the game,
    /// and edits here are recorded and restored like the others.
    /// </summary>
    void MakeInputListenerData_Score99Balls()
    {
        {
            string name = "InputField_brick_destroy";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                ScoreFor99Balls.SCORE_BRICK_DESTROYED = val;
            };
            listener.GetValue = (obj) =>
            {
                obj.text = ScoreFor99Balls.SCORE_BRICK_DESTROYED.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_item_firsthit";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                ScoreFor99Balls.SCORE_ITEM_FIRSTHIT = val;
            };
            listener.GetValue = (obj) =>
            {
                obj.text = ScoreFor99Balls.SCORE_ITEM_FIRSTHIT.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_allclear_multiple";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                ScoreFor99Balls.SCORE_MULTIPLE_ALLCLEAR = val;
            };
            listener.GetValue = (obj) =>
            {
                obj.text = ScoreFor99Balls.SCORE_MULTIPLE_ALLCLEAR.ToString();
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "InputField_roulette_bound";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                int val = int.Parse(arg0);
                ScoreFor99Balls.SCORE_BOUND = val;
            };
            listener.GetValue = (obj) =>
            {
                obj.text = ScoreFor99Balls.SCORE_BOUND.ToString();
            };
            inputListeners.Add(name, listener);
        }
    }


    void MakeInputListenerData_Toggles()
    {
        // Outside challenge mode no toggle entries are created, so the toggles are neither bound,
        // restored nor refreshed.
        if (GameDirector.Instance.GameMode != "challenge")
            return;

        {
            string name = "Toggle_EnableTriangleBrick";
            var listener = new InputActionUnit();
            // The text comes from the toggle wrapper as "True" or "False".
            listener.SetValue = (arg0) =>
            {
                bool val = bool.Parse(arg0);
                // The flag is set before StartGame(false), so the restarted game uses it.
                GameDirector.Instance.stage99balls.EnableTriangleBrick = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetToggleValue = (obj) =>
            {
                obj.isOn = GameDirector.Instance.stage99balls.EnableTriangleBrick;
            };
            inputListeners.Add(name, listener);
        }

        {
            string name = "Toggle_EnablePresetDuration";
            var listener = new InputActionUnit();
            listener.SetValue = (arg0) =>
            {
                bool val = bool.Parse(arg0);
                GameDirector.Instance.stage99balls.EnablePresetSetting = val;
                GameDirector.Instance.stage99balls.StartGame(false);
            };
            listener.GetToggleValue = (obj) =>
            {
                obj.isOn = GameDirector.Instance.stage99balls.EnablePresetSetting;
            };
            inputListeners.Add(name, listener);
        }

    }




    #region  sample callback handlers
    /// <summary>
    /// Button handlers below do nothing when GameDirector.Instance.asset is null.
    /// </summary>
    public void OnClickButton_GETSCORECOIN()
    {
        if (GameDirector.Instance.asset != null)
        {
            // Adds 1000 to Score99Balls on each click.
            GameDirector.Instance.asset.Score99Balls += 1000;
        }
    }

    public void OnClickButton_ADMINCOIN()
    {
        if (GameDirector.Instance.asset != null)
        {
            GameDirector.Instance.asset.AdminCoin(1000);
        }
    }

    public void OnClickButton_ADMINCOINSET0()
    {
        if (GameDirector.Instance.asset != null)
        {
            GameDirector.Instance.asset.AdminCoinSet0();
        }
    }

    public void OnClickButton_ADMINGETBALLALL()
    {
        if (GameDirector.Instance.asset != null)
        {
            // Adds the id of each ball returned by BallsManager.GetBalls to the asset.
            List<BallsManager.BallInfo> defaultBalls = BallsManager.Instance.GetBalls();
            foreach(BallsManager.BallInfo defaultBall in defaultBalls)
            {
                GameDirector.Instance.asset.AddBallId(defaultBall.id);
            }
        }
    }
    #endregion
}
