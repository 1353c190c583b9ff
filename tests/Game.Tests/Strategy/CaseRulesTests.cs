/*
 * Runs case commands through the strategy test base and checks which ones are refused, by the name
 * Refused returns. Cases grants copies of a template and returns their item ids. Start runs
 * StartCaseOpenCommand and takes the process id from the latest CaseOpeningProcessStartedEvent.
 * The tests cover slot limits with and without VIP, the opening timer and paid boost, a bank case
 * that opens at once, and the periodic star case.
 */
using System;
using System.Linq;
using Assets.Scripts.Game.Tutorial.Commands.Strategy;
using Assets.Scripts.Game.UI.Helpers;
using Evrino.MadDogs.Game.Commands.Strategy;
using Evrino.MadDogs.Game.Commands.Strategy.Cases;
using Evrino.MadDogs.Game.Commands.Strategy.Shop;
using Evrino.MadDogs.Game.Components.Strategy;
using Evrino.MadDogs.Game.Events;
using Xunit;

namespace Game.Tests.Strategy
{
    // Opening cases: opening slots, VIP double slots, the opening timer, boosts and the star case.
    public class CaseRulesTests : StrategyTest
    {
        private int[] Cases(string templateId, int count)
        {
            Give(templateId, count);
            // Lists every entity of the template, so copies held before this grant are included in
            // the returned ids as well.
            return Items.List(templateId).Select(e => e.GetComponent<ItemComponent>().Id).ToArray();
        }

        private int Start(int caseItemId)
        {
            Run(new StartCaseOpenCommand { CaseItemId = caseItemId });
            // The id comes from the latest such event, so it belongs to this start only when the
            // command just produced one.
            return Last<CaseOpeningProcessStartedEvent>().ProcessId;
        }

        [Fact]
        public void OneCaseOpensAtATimeTwoWithVipAndDailyCasesAlways()
        {
            var silver = Cases("SilverCase", 3);
            Start(silver[0]);
            // Starting the same case again is refused because it is occupied. A second silver case
            // is refused because the opening slot is taken, yet the daily case still starts.
            Assert.Equal("ItemIsNotOccupied", Refused(new StartCaseOpenCommand { CaseItemId = silver[0] }));
            Assert.Equal("CouldOpenAnotherCase", Refused(new StartCaseOpenCommand { CaseItemId = silver[1] }));
            Start(Cases("DailyCase", 1)[0]);

            Give("Premium1Day", 1);
            // With premium converted, the second silver case opens too, and a third is still
            // refused.
            this.TryConvertPremium();
            Start(silver[1]);
            Assert.Equal("CouldOpenAnotherCase", Refused(new StartCaseOpenCommand { CaseItemId = silver[2] }));
        }

        [Fact]
        public void ACaseTheTutorialStartsOpeningIsHeldByItsProcess()
        {
            var steel = Cases("SteelCase", 1)[0];
            Run(new TutorialStartCaseOpenCommand { CaseItemId = steel });
            Assert.Equal("ItemIsNotOccupied", Refused(new StartCaseOpenCommand { CaseItemId = steel }));
        }

        [Fact]
        public void CaseOpensAfterItsTimeOrABoostOfOneGoldPerStartedTenMinutes()
        {
            var process = Start(Cases("PremiumCase", 1)[0]);
            Wait(TimeSpan.FromMinutes(49));
            Assert.Equal("ProcessIsFinished", Refused(new FinishCaseOpenCommand { CaseOpenProcessId = process }));

            Run(new PurchaseItemCommand { ShopLotId = 1, Count = 2 });
            // The boost is still refused after this purchase. It only goes through once two
            // RealMoney are held, and it spends them all down to zero.
            Assert.Equal("CouldPurchaseProcessBoost", Refused(new BoostProcessCommand { ProcessId = process }));
            Give("RealMoney", 2);
            Run(new BoostProcessCommand { ProcessId = process });
            Assert.Equal(0, Count("RealMoney"));
            Run(new FinishCaseOpenCommand { CaseOpenProcessId = process });
        }

        [Fact]
        public void ADropCaseBoughtInTheBankOpensAtOnce()
        {
            Give("RealMoney", 20);
            Run(new PurchaseItemCommand { ShopLotId = 20, Count = 1 });
            Assert.Equal(0, Count("PremiumCase"));
            // The PremiumCase never stays in inventory, and all the RealMoney now held is what the
            // opened content gave.
            Assert.Equal(Count("RealMoney"), Last<CaseWasOpenedEvent>().Content.GetQuantity("RealMoney"));
        }

        [Fact]
        public void StarCaseCostsStarsAndComesOncePerPeriod()
        {
            // Without stars the case is refused. Once received, it stays refused until a day
            // passes, and the second receipt leaves no stars.
            Wait(TimeSpan.FromMinutes(1));
            Assert.Equal("CouldPurchaseStarCase", Refused(new ReceiveStarCaseCommand()));
            Give("Star", 24);
            Run(new ReceiveStarCaseCommand());
            Assert.Equal("StarCaseIsAvailable", Refused(new ReceiveStarCaseCommand()));
            Wait(TimeSpan.FromDays(1));
            Run(new ReceiveStarCaseCommand());
            Assert.Equal(0, Count("Star"));
        }
    }
}
