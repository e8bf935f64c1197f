/*
 * Skill button that CharactersController.CastRay answers with the Group move.
 */
public class GroupButton : CharacterButtonBase
{
}
