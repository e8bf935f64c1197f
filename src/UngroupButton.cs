/*
 * Skill button that CharactersController.CastRay answers with the Ungroup move.
 */
public class UngroupButton : CharacterButtonBase
{
}
