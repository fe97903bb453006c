/*
 * Exposes Component as a GraphQL object with a non-null id field resolved from CompId; the
 * inferred CompId field remains but is marked deprecated.
 */
namespace Talrotro.Terminal.TCGraphQLService;

public class ComponentType : ObjectType<Component>
{
    protected override void Configure(IObjectTypeDescriptor<Component> descriptor)
    {
        descriptor.Field("id")
            .Description("The unique identifier of the component.")
            .Type<NonNullType<IdType>>()
            .Resolve(ctx => ctx.Parent<Component>().CompId);
        descriptor.Field(c => c.CompId).Deprecated("Use id instead.");
    }
}
