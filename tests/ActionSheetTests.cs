/*
 * Pushes an action sheet with one option as a modal page, checks that tapping the option raises
 * OptionSelected with its text and disables that button, and checks that Close empties the modal
 * stack.
 */
using static Tests.OnPhone;

namespace Tests;

public class ActionSheetTests
{
    [Fact]
    public void AnOptionIsRaisedAndItsButtonDisabledAndCloseLeaves() => Run(async phone =>
    {
        var sheet = new CustomActionSheetModalPage("Propofol", "", new[] { "Add to Favorites" });
        string chosen = null;
        sheet.OptionSelected += option => chosen = option;
        await phone.Shell.Navigation.PushModalAsync(sheet);

        Button add = Button(sheet, "Add to Favorites");
        Tap(add);
        Assert.Equal("Add to Favorites", chosen);
        Assert.False(add.IsEnabled);

        Tap(Button(sheet, "Close"));
        await Settle();
        Assert.Empty(phone.Shell.Navigation.ModalStack);
    });
}
