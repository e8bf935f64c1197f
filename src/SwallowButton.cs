/*
 * Skill button that CharactersController.CastRay answers with the Swallow move.
 */
public class SwallowButton : CharacterButtonBase
{
}
