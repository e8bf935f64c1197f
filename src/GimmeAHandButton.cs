/*
 * Skill button that CharactersController.CastRay answers with the GimmeAHand move.
 */
public class GimmeAHandButton : CharacterButtonBase
{
}
