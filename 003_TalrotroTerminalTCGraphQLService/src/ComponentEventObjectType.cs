/*
 * Exposes ComponentEvent as a GraphQL object with an added non-null componentId field read from
 * CompId, while the inferred CompId field stays available but is marked deprecated.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentEventObjectType : ObjectType<ComponentEvent>
{
    protected override void Configure(IObjectTypeDescriptor<ComponentEvent> descriptor)
    {
        descriptor.Field("componentId")
            .Description("The ID of the component that triggered the event.")
            .Type<NonNullType<IdType>>()
            .Resolve(ctx => ctx.Parent<ComponentEvent>().CompId);
        descriptor.Field(e => e.CompId).Deprecated("Use componentId instead.");
    }
}
