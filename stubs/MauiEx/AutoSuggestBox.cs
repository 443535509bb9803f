// Stand-in for the MauiEx package: AutoSuggestBox, a text box with a list of suggestions; the Android stand-in types into it and picks suggestions.
using System.Collections;

namespace MauiEx;

public class AutoSuggestBox : View
{
    public static readonly BindableProperty TextProperty =
        BindableProperty.Create(nameof(Text), typeof(string), typeof(AutoSuggestBox), string.Empty, propertyChanged: OnTextChanged);
    public static readonly BindableProperty TextColorProperty =
        BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(AutoSuggestBox), null);
    public static readonly BindableProperty PlaceholderTextProperty =
        BindableProperty.Create(nameof(PlaceholderText), typeof(string), typeof(AutoSuggestBox), null);
    public static readonly BindableProperty ItemsSourceProperty =
        BindableProperty.Create(nameof(ItemsSource), typeof(IList), typeof(AutoSuggestBox), null);
    public static readonly BindableProperty IsSuggestionListOpenProperty =
        BindableProperty.Create(nameof(IsSuggestionListOpen), typeof(bool), typeof(AutoSuggestBox), false);

    AutoSuggestionBoxTextChangeReason reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;

    public string Text
    {
        get => (string)GetValue(TextProperty);
        set => SetValue(TextProperty, value);
    }

    public Color TextColor
    {
        get => (Color)GetValue(TextColorProperty);
        set => SetValue(TextColorProperty, value);
    }

    public string PlaceholderText
    {
        get => (string)GetValue(PlaceholderTextProperty);
        set => SetValue(PlaceholderTextProperty, value);
    }

    public IList ItemsSource
    {
        get => (IList)GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    public bool IsSuggestionListOpen
    {
        get => (bool)GetValue(IsSuggestionListOpenProperty);
        set => SetValue(IsSuggestionListOpenProperty, value);
    }

    public event EventHandler<AutoSuggestBoxTextChangedEventArgs> TextChanged;
    public event EventHandler<AutoSuggestBoxSuggestionChosenEventArgs> SuggestionChosen;

    // Host hook: the user types text; typing opens the suggestion list.
    public void TypeText(string text)
    {
        IsSuggestionListOpen = true;
        SetText(text, AutoSuggestionBoxTextChangeReason.UserInput);
    }

    // Host hook: the user picks a suggestion; the list closes and the box takes the item's text.
    public void ChooseSuggestion(object item)
    {
        SuggestionChosen?.Invoke(this, new AutoSuggestBoxSuggestionChosenEventArgs(item));
        IsSuggestionListOpen = false;
        SetText(item?.ToString(), AutoSuggestionBoxTextChangeReason.SuggestionChosen);
    }

    void SetText(string text, AutoSuggestionBoxTextChangeReason why)
    {
        reason = why;
        try
        {
            Text = text;
        }
        finally
        {
            reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
        }
    }

    static void OnTextChanged(BindableObject bindable, object oldValue, object newValue)
    {
        var box = (AutoSuggestBox)bindable;
        var why = box.reason;
        // Text set by a handler of this event is a programmatic change.
        box.reason = AutoSuggestionBoxTextChangeReason.ProgrammaticChange;
        box.TextChanged?.Invoke(box, new AutoSuggestBoxTextChangedEventArgs(why));
    }
}

public enum AutoSuggestionBoxTextChangeReason
{
    UserInput,
    ProgrammaticChange,
    SuggestionChosen
}

public sealed class AutoSuggestBoxTextChangedEventArgs : EventArgs
{
    public AutoSuggestBoxTextChangedEventArgs(AutoSuggestionBoxTextChangeReason reason) => Reason = reason;
    public AutoSuggestionBoxTextChangeReason Reason { get; }
}

public sealed class AutoSuggestBoxSuggestionChosenEventArgs : EventArgs
{
    public AutoSuggestBoxSuggestionChosenEventArgs(object selectedItem) => SelectedItem = selectedItem;
    public object SelectedItem { get; }
}
