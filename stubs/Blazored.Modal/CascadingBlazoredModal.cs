// Stand-in for the Blazored.Modal package (not served here): the host that App.razor wraps the
// router in. It cascades the modal service and shows each open dialog over the page.
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace Blazored.Modal;

public class CascadingBlazoredModal : ComponentBase, IDisposable
{
    [Inject] private IModalService ModalService { get; set; } = null!;

    [Parameter] public RenderFragment? ChildContent { get; set; }

    private ModalService Service => (ModalService)ModalService;

    protected override void OnInitialized() => Service.Changed += OnChanged;

    private void OnChanged() => _ = InvokeAsync(StateHasChanged);

    public void Dispose() => Service.Changed -= OnChanged;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<CascadingValue<IModalService>>(0);
        builder.AddComponentParameter(1, "Value", ModalService);
        builder.AddComponentParameter(2, "IsFixed", true);
        builder.AddComponentParameter(3, "ChildContent", ChildContent);
        builder.CloseComponent();

        foreach (var instance in Service.Open)
        {
            // This overlay has no close button and no click handler, so only the shown component
            // can close it. In Blazored.Modal, by default, the header's close button or a click on
            // the background cancels the dialog.
            builder.OpenElement(4, "div");
            builder.SetKey(instance);
            builder.AddAttribute(5, "class", "blazored-modal-overlay");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "blazored-modal");
            builder.OpenElement(8, "h3");
            builder.AddContent(9, instance.Title);
            builder.CloseElement();
            builder.OpenComponent<CascadingValue<BlazoredModalInstance>>(10);
            builder.AddComponentParameter(11, "Value", instance);
            builder.AddComponentParameter(12, "IsFixed", true);
            builder.AddComponentParameter(13, "ChildContent", (RenderFragment)(content =>
            {
                content.OpenComponent(14, instance.ComponentType);
                foreach (var parameter in instance.Parameters.Values)
                    content.AddComponentParameter(15, parameter.Key, parameter.Value);
                content.CloseComponent();
            }));
            builder.CloseComponent();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
