/*
 * Skill button that CharactersController.CastRay answers with the Kick move.
 */
public class KickButton : CharacterButtonBase
{
}
