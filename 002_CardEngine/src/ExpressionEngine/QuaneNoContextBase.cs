/*
 * Exposes a Manhattan-distance function to expressions, measured in grid cells between two
 * characters' current cells and rounded to an int, with 0 returned when either character is null.
 */
namespace ExpressionEngine {
    public class QuaneNoContextBase : ExpressionContextBase {
        [ShowInExpressionDocumentation("Return the Manhatan distance in cell between A and B", reactToActiveChange: true, showError: true)]
        public int ManhatanDistance(EVROLIN.ICharacter a, EVROLIN.ICharacter b) {
            // A null character gives the same 0 as two characters on the same cell.
            if (a == null || b == null) {
                return 0;
            }

            // a's navigation grid measures both cells. Mathf.Round sends exact halves to the even
            // integer, so 2.5 becomes 2.
            return (int)UnityEngine.Mathf.Round(a.NavigationAnchor.NavigationGridComponent.ComputeManhatanDistance(
                a.NavigationAnchor.CurrentCell,
                b.NavigationAnchor.CurrentCell,
                EVROLIN.Navigation.DistanceUnit.Cells));
        }
    }
}
