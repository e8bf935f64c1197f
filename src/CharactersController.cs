/*
 * Keeps the eight characters found under this object, tracks which one is selected, and turns
 * screen clicks into moves, interactions, selection changes or paired actions: grouping,
 * swallowing, kicking, ungrouping, spitting and giving a hand. Each paired action starts
 * animations on the characters involved. A coroutine then polls their flags about once per frame
 * until the animation ends, and afterwards swaps which characters are active, places the result
 * and updates the selection. Every selection change rebuilds all characters' skill buttons from
 * the selected character's enabled skills. Checkpoint positions are stored by weight and reapplied
 * when the checkpoint manager reports a load.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters;
using Assets.Scripts.Model.Characters.CharacterStates;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharactersController : MiniIniMoBehaviour
{
    /// <summary>
    /// Length of the downward ground probes in preventFalling; observeKick also adds it, scaled by
    /// direction, to the launch distance.
    /// </summary>
    private const float cliffTreshold = 80;
    /// <summary>
    /// Inset of the ground probes from each side of a character and their lift above its position;
    /// each nudge step in preventFalling is half of this, so 5 units.
    /// </summary>
    private const float deltaAttempt = 10;

    private SkillManager skillManager;

    private CheckpointManager checkpointManager;

    /// <summary>
    /// Stays null until the delayed call in Start assigns it.
    /// </summary>
    private Character selectedCharacter;

    /// <summary>
    /// Fixed order set in Awake; Get returns the first match in this order, and Start relies on
    /// FatMo being the last element.
    /// </summary>
    private Character[] characters;

    /// <summary>
    /// Set by InvalidateSkills and cleared by the next Update, so many requests within one frame
    /// cause a single button refresh.
    /// </summary>
    private bool invalidSkills;

    /// <summary>
    /// Weights recorded here are restored on checkpoint load; characters whose weight is missing
    /// are deactivated unless locked.
    /// </summary>
    private Dictionary<Weights, Vector3> checkpointCharacters;

    /// <summary>
    /// Start compares this with exact equality, not with the bit test used by Get.
    /// </summary>
    public Weights InitialSelectedCharacter = Weights.Mini;

    /// <summary>
    /// The select and unselect events pass null as the second argument; CharacterGrouped relays
    /// each character's own Grouped event.
    /// </summary>
    public event CharacterEventHandler CharacterSelected;
    public event CharacterEventHandler CharacterUnelected;
    public event CharacterEventHandler CharacterGrouped;
    public event CharacterEventHandler CharacterUngrouped;

    public Character SelectedCharacter
    {
        get
        {
            return selectedCharacter;
        }
        set
        {
            string selectedCharWeight = string.Empty;
            string newCharWeight = string.Empty;

            // A value with the same weight as the current selection returns before any events,
            // button refresh or sound.
            if (selectedCharacter != null && value != null && selectedCharacter.Weight == value.Weight)
            {
                return;
            }

            if (selectedCharacter != null)
            {
                selectedCharWeight = GetWeightString(selectedCharacter.Weight, true);
                selectedCharacter.Unselect();

                if (CharacterUnelected != null)
                {
                    CharacterUnelected(new CharacterEventArgs(selectedCharacter, null));
                }
            }

            // The new value is dereferenced right away, so a non-null character is required.
            selectedCharacter = value;
            selectedCharacter.Select();

            if (CharacterSelected != null)
            {
                CharacterSelected(new CharacterEventArgs(selectedCharacter, null));
            }

            notifySelectionChange(selectedCharacter);
            newCharWeight = GetWeightString(selectedCharacter.Weight, true);

            // The sound plays only when the weight strings differ, so two weights that map to the
            // same string stay silent.
            if (selectedCharWeight != newCharWeight)
            {

                AudioController.Play(newCharWeight);
            }
        }
    }

    public IEnumerable<Character> Characters
    {
        get { return characters; }
    }

    /// <summary>
    /// Filters lazily, so IsActive is read each time the result is enumerated.
    /// </summary>
    public IEnumerable<Character> ActiveCharacters
    {
        get { return Characters.Where(c => c.IsActive); }
    }

    public IEnumerable<Character> InactiveCharacters
    {
        get { return Characters.Where(c => !c.IsActive); }
    }

    /// <summary>
    /// Matches by bit subset and returns the first match in array order. For example, if Mini is
    /// inactive, Get(Weights.Mini) can return an active grouped character whose weight includes the
    /// Mini bit.
    /// </summary>
    public Character Get(Weights characterWeight, bool onlyActive = true)
    {
        if (onlyActive)
        {
            return ActiveCharacters.FirstOrDefault(c => ((c.Weight & characterWeight) == characterWeight));
        }
        else
        {
            return Characters.FirstOrDefault(c => ((c.Weight & characterWeight) == characterWeight));
        }
    }

    private void Awake()
    {
        // Both managers are cached here because later code uses them.
        this.skillManager = Managers.Get<ControllerManager>().Skill;
        this.checkpointManager = Managers.Get<CheckpointManager>();
        // Awake subscribes only once, so every checkpoint load calls OnCheckpointLoaded.
        checkpointManager.CheckpointLoaded += OnCheckpointLoaded;
        this.checkpointCharacters = new Dictionary<Weights, Vector3>();
        this.characters = new Character[]{
            transform.FindChild("Mini").GetComponent<Character>(),
            transform.FindChild("Ini").GetComponent<Character>(),
            transform.FindChild("MiniIni").GetComponent<Character>(),
            transform.FindChild("Mo").GetComponent<Character>(),
            transform.FindChild("MiniMo").GetComponent<Character>(),
            transform.FindChild("IniMo").GetComponent<Character>(),
            transform.FindChild("MiniIniMo").GetComponent<Character>(),
            transform.FindChild("FatMo").GetComponent<Character>()
        };
    }

    /// <summary>
    /// Hooks each character's events and clears FatMo's swallowed character through a cast that
    /// needs FatMo last in the array. The initial selection is made 0.1 seconds later, so IsActive
    /// is read at that time.
    /// </summary>
    private void Start()
    {
        foreach (var c in characters)
        {
            c.Grouped += OnCharacterGrouped;
            c.SkillSetChanged += OnCharacterSkillSetChanged;
        }

        ((FatMo)characters.Last()).SwallowedChar = null;
        DelayedCall(.1f, p =>
        {
            this.SelectedCharacter = characters.FirstOrDefault(c => c.IsActive && c.Weight == this.InitialSelectedCharacter);
        });
    }

    private void Update()
    {
        if (invalidSkills)
        {
            // Refreshes from the current selection, whatever changed since the flag was set.
            notifySelectionChange(SelectedCharacter);
            invalidSkills = false;
        }
    }

    /// <summary>
    /// Characters not recorded at the checkpoint are switched off, unless they are locked. Recorded
    /// ones are reparented under this controller, moved, activated and reset.
    /// </summary>
    private void OnCheckpointLoaded()
    {
        foreach (var c in this.characters)
        {
            if (!checkpointCharacters.ContainsKey(c.Weight))
            {
                if (c.IsActive && !c.IsLocked)
                {
                    c.IsActive = false;
                }
            }
            else
            {
                c.transform.parent = transform;
                var pos = checkpointCharacters[c.Weight];
                // Depth is 70 plus the numeric weight, giving each character its own z. A weight
                // whose value is 4 gets z = 74.
                pos.z = (int)c.Weight + 70;
                // Offset is subtracted, so in x and y Position + Offset equals the recorded point.
                // samePositionWithOffset uses the same anchor rule.
                c.Position = pos - c.Offset;
                c.IsActive = true;
                c.ResetState();
            }
        }
    }

    public void ResetCheckpointCharacters()
    {
        this.checkpointCharacters.Clear();
    }

    public void SetCheckpointCharacter(Weights weight, Vector3 position)
    {
        // A second call for the same weight replaces the earlier position.
        if (this.checkpointCharacters.ContainsKey(weight))
        {
            this.checkpointCharacters[weight] = position;
        }
        else
        {
            this.checkpointCharacters.Add(weight, position);
        }
    }

    /// <summary>
    /// Refreshes the buttons at once, unlike InvalidateSkills, which waits for Update.
    /// </summary>
    public void OnCharacterSkillSetChanged()
    {   
        notifySelectionChange(SelectedCharacter);
    }

    private void OnCharacterGrouped(CharacterEventArgs args)
    {
        if (CharacterGrouped != null)
        {
            CharacterGrouped(args);
        }
    }

    /// <summary>
    /// A null selection returns early and leaves every button as it was. Otherwise each character's
    /// buttons are cleared, then a button is turned on for each enabled skill of the selection that
    /// the character responds to for the selected weight.
    /// </summary>
    private void notifySelectionChange(Character newSelection)
    {
        if (newSelection == null)
        {
            return;
        }
        // Lazy query, so skillManager.IsEnabled runs again for every character in the loop.
        var enabledSkills = newSelection.Skills.Where(sk => skillManager.IsEnabled(sk));
        // for each character
        foreach (var c in characters)
        {
            // first, clear every skill button setup
            c.DeactivateSkillButtons();
            // for each skill
            foreach (var skill in enabledSkills)
            {
                // if the characters's respond to this skill
                if (c.RespondToSkill(skill, newSelection.Weight))
                // then activate its button
                {
                    c.ActivateSkillButton(skill);
                }
            }
        }
    }

    public void InvalidateSkills()
    {
        invalidSkills = true;
    }

    /// <summary>
    /// Takes a screen position. CastRay handles it first; only when CastRay reports the click as
    /// not consumed does the selected character get a move request toward the world point.
    /// </summary>
    public void HandleClick(Vector3 position)
    {
        Ray screenRay = Camera.main.ScreenPointToRay(position);
        Vector3 worldPosition = Camera.main.ScreenToWorldPoint(position);
        if (!CastRay(screenRay))
        {
            if (this.selectedCharacter == null)
            {
                return;
            }
            this.selectedCharacter.HandleMoveRequest(worldPosition);
        }
    }

    /// <summary>
    /// Checks the first hit in order: an interactable, then a character button, then a character.
    /// It returns true when the click was consumed. With ignorePlayers set, the "players" layer is
    /// masked out so the ray passes through characters.
    /// </summary>
    private bool CastRay(Ray ray, bool ignorePlayers = false)
    {
        RaycastHit hit;
        int layerMask = Physics.DefaultRaycastLayers;
        if (ignorePlayers)
        {
            layerMask &= ~(1 << LayerMask.NameToLayer("players"));
        }
        if (Physics.Raycast(ray, out hit, float.PositiveInfinity, layerMask))
        {
            var comps = hit.collider.transform.GetComponents<MonoBehaviour>();
            var interactable = comps.OfType<IInteract>().FirstOrDefault();

            if (interactable != null)
            {
                this.selectedCharacter.HandleInteractRequest(interactable);
                return true;
            }

            var charButton = comps.OfType<CharacterButtonBase>().FirstOrDefault();

            if (charButton != null)
            {
                Debug.Log("char bt");
                // Returning false lets HandleClick turn a click on a disabled button into a move
                // request.
                if (!charButton.IsEnabled)
                {
                    return false;
                }

                charButton.ExecuteCommand();

                GroupButton groupButton = charButton as GroupButton;

                if (groupButton != null)
                {
                    Character target = groupButton.Character;
                    // Finds the grouped character by the union of both weights. For example, Mini
                    // using Ini's button picks the character whose Weight equals Mini | Ini.
                    GroupedCharacter grouped = characters.First(c => c.Weight == (target.Weight | SelectedCharacter.Weight)) as GroupedCharacter;
                    UngroupInfo[] ugroupInfo = grouped.GroupInfo;
                    UngroupInfo my = ugroupInfo.First(c => c.Weight == SelectedCharacter.Weight);
                    UngroupInfo hers = ugroupInfo.First(c => c.Weight == target.Weight);
                    // if we ungroup on the left, multiply by -1
                    float i = Mathf.Sign(target.X - SelectedCharacter.X);
                    // if they want to ungroup backwards, more -1
                    if (hers.Direction == UngroupInfo.Dir.Opposite)
                    {
                        i *= -1;
                    }
                    // Mirrors the climber's offset in x. Target on the left gives i = -1; an
                    // Opposite direction flips it back to 1, so an offset of (30, 50, 0) stays
                    // (30, 50, 0).
                    Vector3 dest = Vector3.Scale(my.Offset, new Vector3(i, 1, 1));

                    float height = grouped.Height;
                    SelectedCharacter.ClimbToGroup(target, dest, height);
                    target.StandToBeClimbed(SelectedCharacter, i);
                    // The rest of grouping waits until the pillar's animation ends; see
                    // observeGroup.
                    StartCoroutine(observeGroup(target, SelectedCharacter, grouped));
                    return true;
                }

                SwallowButton swallowButton = charButton as SwallowButton;

                if (swallowButton != null)
                {
                    Character target = swallowButton.Character;
                    SelectedCharacter.Swallow(target);
                    target.StandToBeSwallowed(SelectedCharacter);
                    StartCoroutine(observeSwallow(SelectedCharacter, target));
                    return true;
                }

                KickButton kickButton = charButton as KickButton;
                if (kickButton != null)
                {
                    Character target = kickButton.Character;
                    SelectedCharacter.Kick(target);
                    target.StandToBeKicked(SelectedCharacter);
                    StartCoroutine(observeKick(SelectedCharacter, target));
                    return true;
                }

                UngroupButton ungroupButton = charButton as UngroupButton;

                if (ungroupButton != null)
                {
                    GroupedCharacter grouped = ungroupButton.Character as GroupedCharacter;
                    if (grouped == null)
                    {
                        // A non-grouped character still consumes the click, with no action.
                        return true;
                    }
                    var ungroupInfo = grouped.UngroupOnGround();
                    StartCoroutine(observeUngroup(grouped, ungroupInfo, true));
                    return true;
                }

                SpitButton spitButton = charButton as SpitButton;

                if (spitButton != null)
                {
                    FatMo mo = (FatMo)spitButton.Character;
                    mo.SetState(new FatMoSpitting(mo), false);

                    StartCoroutine(observeSpit(mo));
                    return true;
                }

                GimmeAHandButton gimmeAHandButton = charButton as GimmeAHandButton;

                if (gimmeAHandButton != null)
                {
                    // These casts need the button to belong to a Mini and the selection to be an
                    // Ini.
                    Mini mini = (Mini)gimmeAHandButton.Character;
                    Ini ini = (Ini)this.selectedCharacter;

                    ini.GimmeAHand(mini);
                    mini.StandToGiveAHand(ini);

                    // If Mini already faces GimmmeAHandDirection, it is turned to face the other
                    // way and a turning state is pushed.
                    if (mini.Direction == mini.GimmmeAHandDirection)
                    {
                        mini.Direction = -mini.GimmmeAHandDirection;
                        mini.PushState(new CharacterTurning(mini), false);
                    }

                    StartCoroutine(observeGimmeAHand(ini, mini));

                    return true;
                }
            }

            // On the second cast, started from a click on the selected character, a non-button hit
            // is not consumed, so the click becomes a move.
            if (ignorePlayers)
            {
                return false;
            }

            // A character is found through the parent of the hit collider, so the collider sits on
            // a child object.
            Transform parent = hit.collider.transform.parent;
            if (parent != null)
            {
                Character targetChar = parent.GetComponent<Character>();
                if (targetChar != null)
                {
                    // Clicking the selected character casts again ignoring characters, so a button
                    // or object behind it can still respond.
                    if (targetChar.Weight == this.selectedCharacter.Weight)
                    {
                        return CastRay(ray, true);
                    }
                    SelectedCharacter = targetChar;
                    string eventName = string.Format("Select Character:Click:{0}", targetChar.Weight);
                    // Records a GameAnalytics design event named with the new weight.
                    GA.API.Design.NewEvent(eventName, Time.timeSinceLevelLoad);
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Unlike the ungroup button path, this path does not call preventFalling.
    /// </summary>
    public void UngroupOnPlatform(GroupedCharacter group, Weights going, Weights staying)
    {
        UngroupInfo[] ungroupInfo = group.UngroupOnPlatform(going, staying);
        StartCoroutine(observeUngroup(group, ungroupInfo));
    }

    /// <summary>
    /// Casts two rays down from points inset from each side of the character's bounds. While
    /// neither reaches the Collisions layer within cliffTreshold, it moves the character 5 units
    /// against delta.x. The counter runs from 15 to 0, so at most 16 steps (80 units) are made
    /// before it gives up. The state is reset either way.
    /// </summary>
    private void preventFalling(Character character, Vector3 delta)
    {
        Vector3 lowerLeft = character.Position;
        Vector3 lowerRight = character.Position;
        lowerLeft.x = character.Min.x + deltaAttempt;
        lowerLeft.y += deltaAttempt;
        lowerRight.x = character.Max.x - deltaAttempt;
        lowerRight.y += deltaAttempt;
        int collisionsMask = 1 << LayerMask.NameToLayer("Collisions");

        int maxAttempts = 15;
        // A delta.x of zero gives 1, so the character is moved left.
        float i = Mathf.Sign(delta.x);
        while (!Physics.Raycast(lowerLeft, Vector3.down, cliffTreshold, collisionsMask) && !Physics.Raycast(lowerRight, Vector3.down, cliffTreshold, collisionsMask))
        {
            Vector3 next = character.Position;
            next.x -= deltaAttempt * i * .5f;
            character.Position = next;

            lowerLeft.x = character.Min.x + deltaAttempt;
            lowerRight.x = character.Max.x - deltaAttempt;
            if (maxAttempts-- <= 0)
            {
                Debug.LogError("Can you belive it? I couldn't find a safe place to ungroup!");
                break;
            }
        }

        character.ResetState();
    }

    /// <summary>
    /// Polls about once per frame while the group plays its ungroup animation. If the group is not
    /// DoneGrouping afterwards, nothing changes.
    /// </summary>
    private IEnumerator observeUngroup(Character group, UngroupInfo[] ungroupInfo, bool preventFall = false)
    {
        while (group.Ungrouping)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (group.DoneGrouping)
        {
            // FatMo serves as the starting bound. The smallest member weight replaces it, but once
            // the value equals Mini | Ini it is kept.
            Weights weight = Weights.FatMo;

            foreach (var u in ungroupInfo)
            {
                Character c = characters.FirstOrDefault(ch => ch.Weight == u.Weight);

                Vector3 initPos = samePositionWithOffset(group, c);
                // Mirrors the member's offset in x by the group's facing, so a group facing -1
                // places members on the opposite side.
                Vector3 delta = Vector3.Scale(u.Offset, new Vector3(group.Direction, 1, 1));
                // sets position ot the actual running character
                initPos += delta;
                // sets his location, facing the same way as the active character
                c.Position = initPos;

                // The member faces the group's way, multiplied by the numeric value of its
                // UngroupInfo direction.
                c.Direction = ((int)u.Direction) * group.Direction;
                c.IsActive = true;

                if (preventFall)
                {
                    preventFalling(c, delta);
                }

                if ((weight != (Weights.Mini | Weights.Ini)) && (c.Weight < weight))
                {
                    weight = c.Weight;
                }
            }

            group.IsActive = false;

            // The selection moves to a member only when the old selection shares bits with the
            // group. Otherwise only the buttons are refreshed.
            if ((selectedCharacter.Weight & group.Weight) != 0)
            {
                this.SelectedCharacter = Get(weight);
            }
            else
            {
                notifySelectionChange(selectedCharacter);
            }
        }
    }

    /// <summary>
    /// After the spit animation, Mo takes FatMo's place and the swallowed character is placed 92
    /// units ahead, nudged back from any edge, and played a standing-up animation. Mo becomes
    /// selected.
    /// </summary>
    private IEnumerator observeSpit(FatMo fatMo)
    {

        while (fatMo.Ungrouping)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (fatMo.DoneGrouping)
        {
            Character spitted = fatMo.SwallowedChar;
            Character mo = characters.FirstOrDefault(c => c.Weight == Weights.Mo);
            fatMo.Reset();
            fatMo.IsActive = false;

            PutInSamePlaceOf(fatMo, mo);

            // FatMo facing -1 gives delta.x = -92.
            Vector3 delta = new Vector3(fatMo.Direction * 92, 0, 0);

            PutInSamePlaceOf(fatMo, spitted, new Vector2(delta.x, delta.y));

            preventFalling(spitted, delta);

            mo.ResetState();
            spitted.ResetState();
            spitted.PlayAnimation("Levanta");
            AudioController.Play("Cospe");
            
            SelectedCharacter = mo;
        }
    }

    /// <summary>
    /// Polls while the pillar is animating; both pillar and climber must be DoneGrouping. The
    /// grouped character then takes the pillar's place, and both members are reparented under this
    /// controller and switched off.
    /// </summary>
    private IEnumerator observeGroup(Character pillar, Character climber, GroupedCharacter grouped)
    {
        while (pillar.Grouping)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (pillar.DoneGrouping && climber.DoneGrouping)
        {
            PutInSamePlaceOf(pillar, grouped);
            pillar.transform.parent = transform;
            climber.transform.parent = transform;
            pillar.IsActive = false;
            climber.IsActive = false;
            string animSufix = string.Empty;

            // Only the three-member group gets an animation suffix, built from the climber's
            // weight string followed by the pillar's.
            if (grouped.Weight == (Weights.Mini | Weights.Ini | Weights.Mo))
            {
                animSufix = GetWeightString(climber.Weight) + "_" + GetWeightString(pillar.Weight);
            }
            grouped.SetState(new CharacterGrouping(grouped, animSufix), false);

            if ((selectedCharacter.Weight & grouped.Weight) != 0)
            {
                SelectedCharacter = grouped;
            }
            else
            {
                notifySelectionChange(selectedCharacter);
            }
        }
    }

    /// <summary>
    /// Once the target's swallow animation ends, FatMo takes the swallower's place. The target is
    /// switched off, pushed to depth 70 plus its weight, and kept as FatMo's swallowed character so
    /// spitting and SelectCharacter can find it.
    /// </summary>
    private IEnumerator observeSwallow(Character swallower, Character target)
    {
        while (target.BeingSwallowed)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (swallower.DoneGrouping && target.DoneGrouping)
        {
            Character fatMo = characters.FirstOrDefault(c => c.Weight == Weights.FatMo);
            PutInSamePlaceOf(swallower, fatMo);

            swallower.IsActive = false;
            target.IsActive = false;
            Vector3 targetPos = target.Position;
            targetPos.z = 70 + (int)target.Weight;
            target.Position = targetPos;

            ((FatMo)fatMo).SwallowedChar = target;

            if ((selectedCharacter.Weight & (swallower.Weight | target.Weight)) != 0)
            {
                SelectedCharacter = fatMo;
            }
            else
            {
                notifySelectionChange(selectedCharacter);
            }
        }
    }

    /// <summary>
    /// The kicked target is cast to FatMo. Mo and Mini are placed at its spot, FatMo is switched
    /// off, and Mini is launched and selected.
    /// </summary>
    private IEnumerator observeKick(Character ini, Character target)
    {
        while (target.BeingKicked)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (ini.DoneGrouping && target.DoneGrouping)
        {
            Mo mo = Characters.FirstOrDefault(c => c.Weight == Weights.Mo) as Mo;
            Mini mini = Characters.FirstOrDefault(c => c.Weight == Weights.Mini) as Mini;
            FatMo fatMo = target as FatMo;

            PutInSamePlaceOf(fatMo, mo);
            PutInSamePlaceOf(fatMo, mini);

            Vector3 launchDest = mini.Position;
            // Multiplication binds first, so x = mini.x + LaunchDistance + 80 * Direction.
            // LaunchDistance 200 and Direction -1 give mini.x + 120.
            launchDest.x += fatMo.LaunchDistance + cliffTreshold * fatMo.Direction;
            fatMo.IsActive = false;
            fatMo.Reset();
            mo.PlayAnimation("Cospe");
            mini.HandleLaunch(mini.Position, launchDest);
            SelectedCharacter = mini;
        }
    }

    /// <summary>
    /// Polls Mini's BeingKicked flag until it clears, then checks that both characters are
    /// DoneGrouping.
    /// </summary>
    private IEnumerator observeGimmeAHand(Ini ini, Mini target)
    {
        while (target.BeingKicked)
        {
            yield return new WaitForSeconds(Time.deltaTime);
        }

        if (ini.DoneGrouping && target.DoneGrouping)
        {
            Mo mo = Characters.FirstOrDefault(c => c.Weight == Weights.Mo) as Mo;
            Mini mini = Characters.FirstOrDefault(c => c.Weight == Weights.Mini) as Mini;
        }
    }
    
    /// <summary>
    /// Moves char2 under the placeholder's parent, aligns its anchor with the placeholder's,
    /// activates it and copies its facing. Callers switch off the placeholder separately.
    /// </summary>
    public void PutInSamePlaceOf(Character placeholder, Character char2, Vector2 offset = new Vector2())
    {
        char2.transform.parent = placeholder.transform.parent;
        char2.Position = samePositionWithOffset(placeholder, char2, offset);
        char2.IsActive = true;
        char2.Direction = placeholder.Direction;
    }
    
    /// <summary>
    /// Aligns the Position + Offset anchors in x and y and keeps char2's z. A placeholder at (100,
    /// 0) with offset (20, 10), and char2 with offset (5, 5), gives (115, 5).
    /// </summary>
    private Vector3 samePositionWithOffset(Character placeholder, Character char2, Vector2 offset = new Vector2())
    {
        Vector3 pos = char2.Position;
        pos.x = placeholder.Position.x + placeholder.Offset.x - char2.Offset.x + offset.x;
        pos.y = placeholder.Position.y + placeholder.Offset.y - char2.Offset.y + offset.y;

        return pos;
    }

    /// <summary>
    /// Returns whether the selection changed. When no active character matches, it selects FatMo
    /// instead if the target is Mo or FatMo's swallowed character; with Mini swallowed,
    /// SelectCharacter(Mini) selects FatMo.
    /// </summary>
    public bool SelectCharacter(Weights target)
    {
        Character requestedChar = Get(target);
        if (requestedChar == null)
        {
            FatMo fatgomo = Get(Weights.FatMo) as FatMo;
            if (fatgomo != null)
            {
                if (target == Weights.Mo || fatgomo.SwallowedChar.Weight == target)
                {
                    return SelectCharacter(Weights.FatMo);
                }
            }
            return false;
        }
        // Computed before assignment, because the setter returns early on an equal weight.
        bool changed = this.selectedCharacter != requestedChar;
        SelectedCharacter = requestedChar;
        return changed;
    }
}
