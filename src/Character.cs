/*
 * Base behaviour for every controllable figure. Each instance owns a stack-based state machine
 * that Update advances once per frame, skipping frames while time is paused, and then polls a
 * short timer that pushes a falling state after the figure leaves the floor. Collision callbacks
 * track floor contact, reparent the figure onto moving platforms and subscribe to the platforms'
 * force changes, which feed ForceApplied. Request handlers for moving, interacting, switches,
 * grabbing and grouping turn player intent into a CharacterWalking state whose optional next state
 * runs on arrival. Subclasses supply Skills, Weight and the skillResponses table that drives the
 * skill buttons, and Awake fills that table before anything touches the buttons.
 */
using Assets.Scripts.Core;
using Assets.Scripts.Core.StateMachine;
using Assets.Scripts.Managers;
using Assets.Scripts.Model;
using Assets.Scripts.Model.Characters.CharacterStates;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Representa as propriedades e comportamentos de um personagem.
/// A partir dessa classe, os objetos de cada personagem são implementados.
/// </summary>
public abstract class Character : MonoBehaviour {
	/// <summary>
	/// Created in Awake with a CharacterStandingStill state. Every state change, every peek and the
	/// per-frame update go through it.
	/// </summary>
	private StateMachine stateMachine;
	private bool enableSkills;
	private bool checkFallingState;

	private tk2dSpriteAnimator animator;
	private tk2dSprite sprite;
	private Transform originalParent;
	private Transform balloonContainer;
	private Transform offsetTransform;

	/// <summary>
	/// Set when contact with the floor ends and cleared when contact resumes. While it is set,
	/// fallingTimer accumulates deltaTime, and HandleFalling runs once the total exceeds
	/// fallingThreshold, that is after 0.05 s off the floor.
	/// </summary>
	private bool fallingTimerActivated;
	private float fallingTimer;
	private float fallingThreshold = 0.05F;

	/// <summary>
	/// Platforms currently carrying the figure. RegisterForceApplier skips duplicates, so each
	/// platform appears at most once. ForceApplied mirrors the last force any of them reported, or
	/// 0 once the list is empty.
	/// </summary>
	private IList<IForceApplier> forceAppliers = new List<IForceApplier>();

	private Transform selectionArrow;
	protected Transform particleContainer;
	protected Transform buttonsContainer;
	
	private ParticleSystem mainParticles;
	private ParticleSystem[] selectionHighlightGlows;
	private ParticleSystem selectionHighlightSpikes;

	/// <summary>
	/// Fetched in Awake. Translate uses it to invalidate skills, and the climb buttons use it to
	/// look up the selected figure and the figure a group would form.
	/// </summary>
	private CharactersController charactersController;

	//dicionário que mantém a relação entre cada skill do personagem e sua resposta
	//é preenchido pelo método setupSkillResponses, que deve ser implementado pelas classes filhas
	protected Dictionary<Skill, SkillResponse> skillResponses = new
		Dictionary<Skill, SkillResponse> ();

	public float Speed = 100;
	public float ClimbSpeed = 100;

	/// <summary>
	/// When false, the last step of Awake deactivates the game object.
	/// </summary>
	public bool StartActive;

	protected Character () {}

	//evento que é disparado quando o personagem quer se agrupar com um personagem maior
	public event CharacterEventHandler Grouped;

	//evento que sinaliza que a lista de skills do personagem mudou.
	//Representa a mudança de skills de um personagem ao ser agrupado
	public event Action SkillSetChanged;

	//evento que representa mudanças do estado de atividade de um personagem.
	public event Action<Character> ActiveChanged;

	/// <summary>
	/// Capacidades do personagem
	/// </summary>
	public abstract Skill[] Skills { get; }

	protected abstract void setupSkillResponses();

	/// <summary>
	/// Enables/disables skill usage for this character
	/// </summary>
	/// <value><c>true</c> if skills enabled; otherwise, <c>false</c>.</value>
	public bool EnableSkills
	{ 
		get 
		{ 
			return enableSkills;
		} 
		set 
		{
			// Turning skills off hides every skill button at once. Turning them on shows nothing
			// until ActivateSkillButton is called again.
			enableSkills = value;
			
			if (!enableSkills)
			{
				DeactivateSkillButtons();
			}
		} 
	}

	//estado atual (topo da pilha)
	public System.Type CurrentStateType
	{
		get
		{
			return stateMachine.TopStateType;
		}
	}

	//estado em baixo do estado atual (segundo estado que está na pilha)
	//é usado para se obter o estado a que o personagem retorna ao finalizar
	//um comportamento secundário (ao finalizar o CharacterFalling, por exemplo).
	public System.Type StackedStateType
	{
		get
		{
			return stateMachine.SeccondStateType;
		}
	}

	//força de movimento 
	public float ForceApplied { get; protected set; }

	//posição x do personagem
	public float X
	{
		get
		{
			return transform.position.x;
		}
	}

	//posição y do personagem
	public float Y
	{
		get
		{
			return transform.position.y;
		}
	}

	//posição z do personagem
	public float Z
	{
		get
		{
			return transform.position.z;
		}
	}

	//largura do personagem
	public float Width
	{
		get
		{
			return transform.collider.bounds.size.x;
		}
	}

	//altura do personagem
	public float Height
	{
		get
		{
			// Reads the box collider's local size, not its world bounds, so unlike Width it
			// ignores transform scale. The collider is cast to BoxCollider, so any other collider
			// type throws here.
			BoxCollider c = (BoxCollider)transform.collider;
			return c.size.y;
		}
	}

	//canto superior direito do personagem
	public Vector3 Max {
		get {
			return transform.collider.bounds.max;
		}
	}

	//canto inferior esquerdo do personagem
	public Vector3 Min {
		get {
			return transform.collider.bounds.min;
		}
	}

	//transform referente ao container do personagem
	public Transform Parent
	{
		get
		{
			return this.transform.parent;
		}
	}

	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="Character"/>
	/// must have its falling state checked.
	/// Should be disabled for characters in flying states.
	/// </summary>
	/// <value><c>true</c> if check falling state; otherwise, <c>false</c>.</value>
	public bool CheckFallingState
	{
		get
		{
			return checkFallingState;
		}
		set
		{
			checkFallingState = value;
		}
	}
	
	//determina se o personagem deve ou não sofrer efeito da gravidade
	public bool UseGravity
	{
		get 
		{
			return transform.GetComponent<Rigidbody>().useGravity;
		}

		set 
		{
			transform.GetComponent<Rigidbody>().useGravity = value;
		}
	}

	//determina se o personagem está bloqueado
	//para desbloquear um, é preciso que por exemplo
	//um balão seja resolvido com a habilidade correta
	//personagens bloqueados podem se agrupar, mas só podem
	//ser usados novamente pelo jogador depois de serem desbloqueados
	public bool IsLocked { get; set; }

	/// <summary>
	/// Indicates whether this <see cref="Character"/> is active.
	/// Inactive characters go to their original position and don't respond to most player input.
	/// </summary>
	/// <value><c>true</c> if is active; otherwise, <c>false</c>.</value>
	public bool IsActive
	{
		get
		{
			return this.gameObject.activeSelf;
		}
		
		set
		{
			// Setting the current value returns at once, so ActiveChanged fires only on a real
			// transition and no reset happens.
			if (value == this.gameObject.activeSelf)
			{
				return;
			}
			
			this.gameObject.SetActive(value);

			// Raised after the object is toggled, so handlers already see the new activeSelf
			// value.
			if (ActiveChanged != null)
			{
				ActiveChanged(this);
			}

			// On deactivation the figure leaves any platform. It goes back to the parent captured
			// in Awake, takes depth 70 plus the integer value of Weight, gets unit scale with its
			// facing sign kept, and drops all platform forces.
			if (!value)
			{
				transform.parent = originalParent;

				Vector3 position = transform.position;
				position.z = 70 + (int) Weight;
				transform.position = position;

				Vector3 localScale = transform.localScale;
				localScale.x = Mathf.Sign(localScale.x);
				localScale.y = localScale.z = 1;
				transform.localScale = localScale;

				ClearForceAppliers();
			}

			// Both directions end unselected and with the state machine reset.
			Unselect();
			
			ResetState();
		}
	}

	public bool IsHittingGround { get; private set; }
	
	//pivô do personagem, representa seu ponto de referência
	public Vector3 Offset {
		get 
		{
			// The child named Offset is found on first use and cached. Its local position is the
			// pivot used to place climbers and to measure switch heights.
			if (offsetTransform == null)
				offsetTransform = transform.FindChild("Offset");

			return offsetTransform.localPosition;
		}
	}

	//posição em relação a raiz (Área de Jogo)
	public Vector3 Position
	{
		get
		{
			return transform.position;
		}
		set
		{
			transform.position = value;
		}
	}
	
	//posição em relação ao transform pai
	public Vector3 LocalPosition
	{
		get
		{
			return transform.localPosition;
		}
		set
		{
			transform.localPosition = value;
		}
	}

	//transform do container do balão. Serve de alvo para tentáculos
	public Transform BalloonContainer
	{
		get
		{
			return balloonContainer;
		}
	}
	
	//escala do sprite. É a escala real utilizada
	//na animação (enquanto transform.localScale
	//também afeta o collider, etc)
	public Vector3 SpriteScale
	{
		get
		{
			return sprite.scale;
		}
		set
		{
			sprite.scale = value;
		}
	}

	//determina para que lado o personagem olha
	//usando o valor 1 ou -1 na escala do sprite
	public float Direction
	{
		get 
		{
			return Math.Sign (sprite.scale.x);
		}
		set 
		{ 
			// The magnitude comes from the current scale and the sign from value. For example,
			// scale.x of -2 with value 1 becomes 2. The balloon anchor is mirrored the same way,
			// so it follows the facing side.
			Vector3 scale = sprite.scale;
			scale.x = Mathf.Abs (scale.x) * value;
			sprite.scale = scale;
			
			Vector3 balloonPosition = balloonContainer.localPosition;
			balloonPosition.x = Mathf.Abs (balloonPosition.x) * value;
			balloonContainer.localPosition = balloonPosition;
		}
	}

	//determina o peso (fat, medium, small) e altura do personagem
	//utilizado para determinar a altura de saída em um carregamento
	//e a ordem de empilhamento em profundidade
	public abstract Weights Weight { get; }

	/// <summary>
	/// Common initialization
	/// When implementing in subclasses, each subclass must implement to perform specific initialization
	/// </summary>
	protected virtual void Awake () {
		//máquina de estados, utilizada para gerenciar etapas de comportamento
		//mais simples, ao invés do uso de várias variáveis para representar etapas na lógica
		//inicialmente, o personagem começa pelo estado de ficar parado
		stateMachine = new StateMachine (new CharacterStandingStill(this, true));

		// The tk2d components come from this object. The lookups below expect children named
		// Particulas, Buttons and BalloonPosition, with Principal and Seta under Particulas.
		animator = GetComponent<tk2dBaseSprite> ().GetComponent<tk2dSpriteAnimator> ();
		sprite = GetComponent<tk2dBaseSprite> ().GetComponent<tk2dSprite> ();

		particleContainer = transform.FindChild("Particulas");
		buttonsContainer = transform.FindChild ("Buttons");
		mainParticles = particleContainer.FindChild("Principal").GetComponent<ParticleSystem>();
		selectionArrow = particleContainer.FindChild ("Seta");

		balloonContainer = transform.FindChild ("BalloonPosition");

		charactersController = Managers.Get<ControllerManager>().Characters;

		// The parent at load time is where the figure returns whenever it leaves a platform or is
		// deactivated.
		originalParent = transform.parent;
		// Fills skillResponses before any call that iterates it, such as DeactivateSkillButtons or
		// ActivateSkillButton.
		setupSkillResponses ();

		EnableSkills = true;
		CheckFallingState = true;

		// Every figure starts dimmed at alpha 0.8 with its arrow hidden. Select must be called to
		// highlight it.
		Unselect ();

		// Going through the IsActive setter also raises ActiveChanged, returns the figure to
		// originalParent, clears forces and resets the state machine.
		if (!StartActive)
			IsActive = false;
	}

	/// <summary>
	/// Common frame initialization
	/// </summary>
	void Start () {

	}

	/// <summary>
	/// Common frame update logic
	/// The logic will not execute if Time.timeScale is 0.
	/// </summary>
	void Update () {
		// A time scale of zero freezes both the state logic and the fall timer.
		if (Time.timeScale <= 0)
			return;

		// State logic runs before the fall check, so a state that turns off CheckFallingState
		// during this frame already suppresses the check.
		stateMachine.Update ();
		
		if (CheckFallingState)
			PerformCheckFallingState ();
	}

	void OnCollisionEnter(Collision collision)
	{
		// Only objects tagged Ground or MovingPlatform count as floor. Touching one disarms and
		// zeroes any pending fall timer.
		if (collision.gameObject.tag == "Ground" || collision.gameObject.tag == "MovingPlatform")
		{
			fallingTimerActivated = false;
			fallingTimer = 0;
			IsHittingGround = true;
		}

		//ignorar se o personagem está agarrado
		if (stateMachine.PeekState() is CharacterBeingGrabbed)
			return;

		// Landing on a platform makes it the parent, so the figure is carried along. Depth is
		// forced back to 70 plus the weight value, and the platform's first IForceApplier
		// component, if it has one, is registered.
		if (collision.gameObject.tag == "MovingPlatform")
		{
			transform.parent = collision.transform;

			Vector3 position = transform.position;
			position.z = 70 + (int) Weight;
			transform.position = position;

			//seta a força com que o player é empurrado dependendo do peso do personagem
			IForceApplier forceApplier = collision.gameObject.GetComponents<MonoBehaviour>().OfType<IForceApplier>().FirstOrDefault();
			if (forceApplier != null)
				RegisterForceApplier(forceApplier);
		}
	}

	/// <summary>
	/// Método chamado enquanto o personagem colide com o chão.
	/// Reverifica o ponto de colisão, necessário caso um personagem seja adicionado enquanto já esteja
	/// em movimento em uma plataforma, colocando-o no container da plataforma.
	/// </summary>
	void OnCollisionStay(Collision collision)
	{
		// Repeats the parenting from Enter on every contact frame. Unlike Enter, it never
		// registers a force applier, so ForceApplied changes only through Enter, Exit or
		// deactivation.
		if (collision.gameObject.tag == "Ground" || collision.gameObject.tag == "MovingPlatform")
		{
			fallingTimerActivated = false;
			fallingTimer = 0;
			IsHittingGround = true;
		}

		//ignorar se o personagem está agarrado
		if (stateMachine.PeekState() is CharacterBeingGrabbed)
			return;

		if (collision.gameObject.tag == "MovingPlatform")
		{
			transform.parent = collision.transform;
			
			Vector3 position = transform.position;
			position.z = 70 + (int) Weight;
			transform.position = position;
		}
	}

	void OnCollisionExit(Collision collision)
	{
		// Arms the fall timer and clears IsHittingGround. Whether this counts as a real fall is
		// decided later by PerformCheckFallingState.
		if (collision.gameObject.tag == "Ground" || collision.gameObject.tag == "MovingPlatform")
		{
			fallingTimerActivated = true;
			IsHittingGround = false;
		}

		//ignorar se o personagem está agarrado
		if (stateMachine.PeekState() is CharacterBeingGrabbed) 
			return;

		// Undoes the parenting from Enter and restores unit scale while keeping the facing sign.
		// For example, localScale.x of -0.5 becomes -1 and y and z become 1.
		if (collision.gameObject.tag == "MovingPlatform")
		{
			transform.parent = originalParent;

			Vector3 position = transform.position;
			position.z = 70 + (int) Weight;
			transform.position = position;
			
			Vector3 localScale = transform.localScale;
			localScale.x = Mathf.Sign(localScale.x);
			localScale.y = localScale.z = 1;
			transform.localScale = localScale;

			IForceApplier forceApplier = collision.gameObject.GetComponents<MonoBehaviour>().OfType<IForceApplier>().FirstOrDefault();
			if (forceApplier != null)
				UnregisterForceApplier(forceApplier);
		}
	}

	/// <summary>
	/// Ignoring duplicates keeps repeated Enter events from subscribing the same platform twice.
	/// The platform's current force is applied at once instead of waiting for its next change.
	/// </summary>
	private void RegisterForceApplier(IForceApplier forceApplier)
	{
		if (forceAppliers.Contains(forceApplier))
			return;
		
		forceAppliers.Add(forceApplier);
		forceApplier.ForceChanged += OnForceChanged;

		OnForceChanged(forceApplier.Force);
	}

	/// <summary>
	/// When the last applier leaves, ForceApplied drops to 0. Otherwise it keeps the last value
	/// reported by any platform, which may be the one just removed.
	/// </summary>
	private void UnregisterForceApplier(IForceApplier forceApplier)
	{
		forceAppliers.Remove(forceApplier);
		forceApplier.ForceChanged -= OnForceChanged;

		if (forceAppliers.Count == 0)
			OnForceChanged(0);
	}

	/// <summary>
	/// Unsubscribes from every platform and then sets ForceApplied to 0, even when the list was
	/// already empty.
	/// </summary>
	private void ClearForceAppliers()
	{
		foreach (IForceApplier forceApplier in forceAppliers)
			forceApplier.ForceChanged -= OnForceChanged;

		forceAppliers.Clear();
		OnForceChanged(0);
	}

	private void OnForceChanged(float force)
	{
		ForceApplied = force;
	}

	/// <summary>
	/// Sets the new state for the character.
	/// </summary>
	/// <param name="newState">New state.</param>
	/// <param name="force">If set to <c>true</c>, force state, even if the current state is not interruptable.</param>
	public void SetState(ICharacterState newState, bool force = false) {
		stateMachine.SetState (newState, force);
	}
	
	/// <summary>
	/// The new state goes on top, and PopState returns to the one below. CharacterFalling relies on
	/// this to resume a walk after landing.
	/// </summary>
	public void PushState(ICharacterState newState, bool force = false) {
		stateMachine.PushState (newState, force);
	}
	
	public void PopState() {
		stateMachine.PopState ();
	}

	/// <summary>
	/// States call this to abandon an action, for example a switch out of reach or the end of
	/// CharacterDoneGrouping.
	/// </summary>
	public void ResetState() {
		stateMachine.Reset ();
	}

	/// <summary>
	/// Gets the current state for the character.
	/// </summary>
	public ICharacterState PeekState()
	{
		return (ICharacterState) stateMachine.PeekState();
	}

	/// <summary>
	/// Gets the stacked state for the character (state just below the top state).
	/// </summary>
	public ICharacterState PeekStackedState()
	{
		return (ICharacterState) stateMachine.PeekSeccondState ();
	}
	
	/// <summary>
	/// Selects this character
	/// Bragging the character so that the player knows
	/// which character he is controlling
	/// </summary>
	public virtual void Select()
	{
		// Full opacity, the main particles and the arrow mark the selected figure. Unselect
		// reverses each of these and sets alpha to 0.8.
		Color color = sprite.color;
		color.a = 1.0f;
		sprite.color = color;

		mainParticles.Play();
		selectionArrow.gameObject.SetActive(true);
	}

	/// <summary>
	/// Unselects this character. Dimming the character visually
	/// </summary>
	public void Unselect()
	{
		Color color = sprite.color;
		color.a = 0.8f;
		sprite.color = color;
		
		mainParticles.Stop();
		selectionArrow.gameObject.SetActive(false);
	}

	/// <summary>
	/// Verifica se o personagem caiu ou não por conta de uma plataforma que saiu.
	/// Se o personagem não está no chão e foi deselecionado depois de um certo período (falling threshold),
	/// vai entrar em um comportamento de falling.
	/// </summary>
	public void PerformCheckFallingState()
	{
		//define o estado de falling do personagem caso uma plataforma sai de alguma forma.
		if (fallingTimerActivated)
		{
			// With fallingThreshold 0.05 and frames of about 0.016 s, HandleFalling runs on the
			// fourth frame off the floor (0.064 > 0.05). The timer then disarms until the next
			// OnCollisionExit.
			fallingTimer += Time.deltaTime;
			if (fallingTimer > fallingThreshold)
			{
				HandleFalling();
				fallingTimer = 0;
				fallingTimerActivated = false;
			}
		}
	}

	/* -- AÇÕES DO PERSONAGEM -- */

    public void PlayAnimation(string animation, Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> onComplete = null,
                              Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> onTrigger = null)
    {
        // Não toca animação se o personagem está inativo
        if (!IsActive)
            return;

        // Se o personagem já está na animação requerida, não toca a animação novamente
		if (animator.CurrentClip != null && animator.CurrentClip.name == animation)
        {
            // A request for the clip already playing returns here, so the callbacks passed in are
            // not installed and the earlier ones stay.
            return;
        }

        // Se a animação "animation" não existe
        if (animator.GetClipIdByName(animation) < 0)
        {
            // Apenas chama os callbacks
            if (onTrigger != null)
                onTrigger(null, null, 0);

            // For a clip that doesn't exist, both callbacks run at once with null arguments and
            // frame 0, so callers that chain work on completion still proceed.
            if (onComplete != null)
                onComplete(null, null);

            return;
        }
        animator.Play (animation);
        // The callbacks are assigned after Play and replace, rather than add to, any handlers from
        // earlier calls.
        animator.AnimationCompleted = onComplete;
        animator.AnimationEventTriggered = onTrigger;
    }
	
	/// <summary>
	/// Responds to a request to move to a specific position.
	/// </summary>
	/// <param name="position">Position to move to.</param>
	public void HandleMoveRequest(Vector3 position)
	{
		SetState (new CharacterWalking (this, position));
	}

	/// <summary>
	/// Responds to a request to activate an interactable.
	/// </summary>
	/// <param name="interact">Interactable.</param>
	public virtual void HandleInteractRequest(IInteract interact)
	{
		// Subclasses extend HandleKnownInteract. Anything it doesn't claim becomes a plain walk to
		// the interaction point, with no follow-up state.
		bool result = HandleKnownInteract (interact);

		//caso geral do interact, andar na direção do objeto
		if (!result)
		{
			SetState (new CharacterWalking (this, interact.GetInteractionTransform(transform.position).position));
		}
	}

	/// <summary>
	/// Performs handling of interactables that all characters have in common.
	/// That includes switches.
	/// </summary>
	/// <returns><c>true</c>, if known interact, <c>false</c> otherwise.</returns>
	/// <param name="interact">Interactable.</param>
	protected virtual bool HandleKnownInteract(IInteract interact)
	{
		switch (interact.Class)
		{
			case InteractionClasses.Switch:
			
				HandleSwitchInteract(interact);
				return true;
		}

		return false;
	}

	/// <summary>
	/// Performs handling of switches interactions.
	/// </summary>
	/// <param name="interact">Switch.</param>
	protected void HandleSwitchInteract(IInteract interact)
	{
		// A PositionSwitchController whose State is 1 is only walked to, not activated.
		if (interact is PositionSwitchController) {
			PositionSwitchController psController = interact as PositionSwitchController;
			if (psController.State == 1) {
				SetState (new CharacterWalking (this, interact.GetInteractionTransform (transform.position).position));
				return;
			}
		}

		CharacterActivatingSwitch active = PeekState() as CharacterActivatingSwitch;
		
		// A request for the switch that is already being activated is ignored.
		if (active != null && active.Interact == interact)
			return;

		CharacterActivatingSwitch newState = new CharacterActivatingSwitch (this, interact);

		// The activation state is queued as the walk's next state, so it begins only after the
		// figure reaches the interaction point.
		SetState (new CharacterWalking (this, interact.GetInteractionTransform (transform.position).position, newState));
	}

	public virtual void HandleGetOutRequest(float direction)
	{
		// The target is 30 units to the side of the current position. For example, direction -1
		// gives a point 30 units to the left.
		SetState (new CharacterWalking (this, Position + new Vector3 (30*direction, 0), null, false));
	}

	/// <summary>
	/// Sets the appropriate state for a character who just fell.
	/// </summary>
	public virtual void HandleFalling()
	{
		ICharacterState currentState = PeekState ();

		// A grabbed figure, or one walking toward being grabbed, never falls.
		if (currentState is CharacterBeingGrabbed)
			return;
		if (currentState is CharacterWalking && ((CharacterWalking) currentState).NextState is CharacterBeingGrabbed)
			return;

		// Speed is the initial horizontal drift per frame that CharacterFalling starts with.
		float speed = currentState is CharacterWalking ? 1.5f : 0;

		// Falling is pushed only over a walking state, and it is forced. The walk stays underneath
		// and resumes when the fall pops itself.
		if (CurrentStateType == typeof(CharacterWalking))
			PushState (new CharacterFalling (this, speed), true);
	}

	/// <summary>
	/// Sets the appropriate state for a character that was released from jail.
	/// </summary>
	public virtual void HandleJailRelease()
	{
		ResetState ();
	}
	
	/// <summary>
	/// Translate the character exactly by a certain magnitude, without collision detection
	/// </summary>
	/// <param name="translation">A translation.</param>
	public void Translate(Vector3 translation)
	{
		charactersController.InvalidateSkills();
		this.transform.position += translation;
	}

	/* -- COMPORTAMENTOS PARA AGRUPAMENTO -- */
	
	public void ClimbToGroup(Character target, Vector3 offset, float goingHeight)
	{
		// Only a figure no heavier than the target may climb it. Weights are compared by their
		// underlying enum values.
		if (Weight > target.Weight)
			throw new Exception ("Agrupamento inválido");

		//posição do target
		//a plataforma de agrupamento
		Vector3 position = target.Position + target.Offset + offset;
		
		// The destination is the target's world position plus its pivot plus the offset argument.
		// CharacterPreparingToGroup invokes the callback, which raises Grouped with this figure
		// and the target.
		CharacterPreparingToGroup prepare = new CharacterPreparingToGroup (this, target, position, goingHeight, () => OnGrouped(target));
		SetState (new CharacterWalking (this, position, prepare, true, true));
	}
	
	public void StandToBeClimbed(Character climber, float direction = float.NaN)
	{
		if (Weight < climber.Weight)
			throw new Exception ("Agrupamento inválido");
		
		CharacterBeingClimbed state = new CharacterBeingClimbed (this, climber);
		// The target gets a CharacterStandingToGroup holding the type CharacterPreparingToGroup
		// and the follow-up CharacterBeingClimbed state.
		SetState (new CharacterStandingToGroup (this, climber, typeof(CharacterPreparingToGroup), state, direction));
	}
	
	public void StandToBeSwallowed(Character swallower)
	{
		// Mirrors the climb check: the swallowed figure must be no heavier than the swallower.
		if (Weight > swallower.Weight)
			throw new Exception ("Agrupamento inválido");
		
		SetState (new CharacterStandingToGroup (this, swallower, typeof(MoSwallowingCharacter), new CharacterBeingSwallowed(this, swallower), float.NaN));
	}
	
	public bool Grouping
	{
		get 
		{
			// CharacterStandingToGroup makes Grouping, BeingSwallowed and BeingKicked all true at
			// once, so these flags overlap while a figure waits.
			return CurrentStateType == typeof(CharacterStandingToGroup) || CurrentStateType == typeof(CharacterBeingClimbed);
		}
	}
	
	public bool BeingSwallowed
	{
		get
		{
			return CurrentStateType == typeof(CharacterStandingToGroup) || CurrentStateType == typeof(CharacterBeingSwallowed);
		}
	}
	
	public bool DoneGrouping
	{
		get
		{
			return CurrentStateType == typeof(CharacterDoneGrouping);
		}
	}

	/* -- FIM DE COMPORTAMENTOS PARA AGRUAMENTO -- */

	/// <summary>
	/// Moves a character to his grabbable state (usually after the Angry skill used was Grab).
	/// </summary>
	/// <param name="position">Position the character will move to.</param>
	public void HandleGrab(Vector3 position)
	{
		CharacterBeingGrabbed grabbed = new CharacterBeingGrabbed (this);
		SetState (new CharacterWalking (this, position, grabbed, false, false));
	}

	/// <summary>
	/// Stops the character where he is, but puts him in the standing position as well.
	/// It's impossible to stop the character mid-step, a position is required for him to show up.
	/// </summary>
	public void StandStill()
	{
		SetState (new CharacterStandingStill (this, true));

	}

	/// <summary>
	/// Whether this character is currently walking
	/// </summary>
	/// <value><c>true</c> if this instance is walking; otherwise, <c>false</c>.</value>
	public bool IsWalking
	{
		get 
		{
			return CurrentStateType == typeof(CharacterWalking);
		}
	}

	/// <summary>
	/// Throws for every figure whose subclass doesn't override it.
	/// </summary>
	public virtual void Swallow(Character target)
	{
		throw new Exception ("Ação de engolir inválida");
	}

	/// <summary>
	/// Checks if any collider is blocking another collider at the specified direction, with the specified sweepDistance.
	/// </summary>
	/// <returns>Can this character move in a certain direction without the restriction of any obstacle?</returns>
	public bool SweepTest(Vector3 direction, float sweepDistance)
	{
		RaycastHit hit;
		// Rigidbody.SweepTest returns true when the swept collider would hit something within
		// sweepDistance, so the way is free when it returns false. The hit details are discarded.
		return !transform.rigidbody.SweepTest (direction, out hit, sweepDistance);
	}

	/// <summary>
	/// Determines whether this character responds to the specified skill and weight.
	/// </summary>
	/// <returns><c>true</c> if this character responds to the specified skill and weight; otherwise, <c>false</c>.</returns>
	/// <param name="skill">Skill.</param>
	/// <param name="weight">Weight.</param>
	public bool RespondToSkill(Skill skill, Weights weight)
	{
		//necessário para evitar exceptions
		if (!skillResponses.ContainsKey (skill))
			return false;
		
		// A skill with no entry never responds. Otherwise the SkillResponse decides by the weight
		// passed in.
		return skillResponses [skill].RespondTo (weight);
	}

	/// <summary>
	/// Performs a visual activation of the character's skill button.
	/// </summary>
	/// <param name="skill">Skill.</param>
	public virtual void ActivateSkillButton(Skill skill)
	{
		// Inactive figures and figures with skills disabled show no buttons. Skills without a
		// response are ignored.
		if (!IsActive || !EnableSkills)
			return;
		
		if (skillResponses.ContainsKey (skill))
		{
			if (skill == Skill.ClimbIniMo || skill == Skill.ClimbIni || skill == Skill.ClimbMo)
			{
				Character ch = charactersController.SelectedCharacter;
				// The two weights are ORed to find the figure the group would become. The sweep
				// then looks upward over the height difference between that figure and this one,
				// and its result goes to the button as the second argument.
				Character dest = charactersController.Get(ch.Weight | Weight, false);
			
				bool spaceForClimb = SweepTest(Vector3.up, dest.Height - Height);
			
				skillResponses[skill].SetSkillButtonActive(true, spaceForClimb);
			}
			else
			{
				skillResponses[skill].SetSkillButtonActive(true);
			}
		}

	}
	
	public void DeactivateSkillButtons()
	{
		// Hides every button in skillResponses, whatever the values of EnableSkills or IsActive.
		foreach (Skill skill in skillResponses.Keys)
		{
			skillResponses[skill].SetSkillButtonActive(false);
		}
	}

	protected void OnGrouped(Character target)
	{
		if (Grouped != null)
			Grouped(new CharacterEventArgs(this, target));
	}

	protected void OnSkillSetChanged()
	{
		if (SkillSetChanged != null)
			SkillSetChanged();
	}
	
	/// <summary>
	/// Kick the character over an obstacle
	/// </summary>
	/// <param name="target">The target of the kick.</param>
	public virtual void Kick(Character target)
	{
		// Throws for every figure whose subclass doesn't override it.
		throw new Exception("Ação de chutar inválida");
	}
	
	public void StandToBeKicked(Character kicker)
	{
		// This figure is cast to FatMo and faces the sign of its LaunchDistance. It then waits in
		// CharacterStandingToGroup for the kicker to reach IniKickingFatMo.
		Direction = Mathf.Sign(((FatMo)this).LaunchDistance);
		SetState (new CharacterStandingToGroup (this, kicker, typeof(IniKickingFatMo), new CharacterBeingKicked(this, kicker), float.NaN));
	}

	public virtual bool Ungrouping
	{
		get 
		{
			return CurrentStateType == typeof(CharacterUngrouping);
		}
	}

	public bool BeingKicked
	{
		get
		{
			return CurrentStateType == typeof(CharacterStandingToGroup) || CurrentStateType == typeof(CharacterBeingKicked);
		}
	}
}
