/*
 * Carries the hero that RecruitHeroPopup names in its title.
 */
using EVROLIN;

namespace GameUI
{
    public class RecruitHeroPopupParameters : PopupParameters
    {
        public Hero wanderingHero;
    }
}
