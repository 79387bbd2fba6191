#pragma warning disable 1591
namespace dormelia.Components
{
    public partial class Routes : global::Microsoft.AspNetCore.Components.ComponentBase
    {
        protected override void BuildRenderTree(global::Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
        {
        // The numeric first arguments are sequence numbers that the renderer uses to diff renders,
        // so each must stay unique and fixed at its position.
        __builder.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.Router>(0);
        __builder.AddComponentParameter(1, "AppAssembly", (object)typeof(global::dormelia.MauiProgram).Assembly);
        __builder.AddAttribute(2, "Found", (global::Microsoft.AspNetCore.Components.RenderFragment<global::Microsoft.AspNetCore.Components.RouteData>)((routeData) => (__builder2) => {
__builder2.OpenComponent<global::Microsoft.AspNetCore.Components.RouteView>(3);
__builder2.AddComponentParameter(4, "RouteData", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.RouteData>(routeData));
__builder2.AddComponentParameter(5, "DefaultLayout", (object)typeof(global::dormelia.Components.Layout.MainLayout));
__builder2.CloseComponent();
__builder2.AddMarkupContent(6, "\r\n        ");
__builder2.OpenComponent<global::Microsoft.AspNetCore.Components.Routing.FocusOnNavigate>(7);
__builder2.AddComponentParameter(8, "RouteData", (object)global::Microsoft.AspNetCore.Components.CompilerServices.RuntimeHelpers.TypeCheck<global::Microsoft.AspNetCore.Components.RouteData>(routeData));
__builder2.AddComponentParameter(9, "Selector", (object)"h1");
__builder2.CloseComponent();
}
));
        __builder.CloseComponent();
        }
    }
}
#pragma warning restore 1591
