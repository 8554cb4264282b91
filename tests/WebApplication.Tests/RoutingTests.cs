/*
 * Checks how RouteHelper.MapAllRoutes and RoutingSectionParser turn routing sections into routes
 * and endpoints, using configuration files that TestConfiguration.Load writes beside the test
 * assembly. The mapping tests pass the configuration that Load returns, together with a
 * RouteCollection, to MapAllRoutes, then check the order, handlers, defaults and data tokens of
 * the routes. The endpoint test ignores what Load returns and lets a new parser find the section
 * by itself, so it depends on the file that Load just wrote being the one read.
 */
using System.Configuration;
using System.Linq;
using System.Web.Mvc;
using System.Web.Routing;
using Obrotro.DeliveryServices.Web.Route;
using Xunit;

namespace WebApplication.Tests
{
    public class RoutingTests
    {
        [Fact]
        public void RoutesOfEverySectionAreMappedIgnoredUrlsFirstThenByOrder()
        {
            // Two sections share the RoutingSection type: one inside the obrotro.deliveryservices
            // group and a separate "other" section. Both feed the same route collection.
            var configuration = TestConfiguration.Load("routes",
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"routing\" type=\"" + TestConfiguration.RoutingSectionType + "\"/></sectionGroup>" +
                "<section name=\"other\" type=\"" + TestConfiguration.RoutingSectionType + "\"/>",
                "<obrotro.deliveryservices><routing><routeTable>" +
                "<ignoreRoutes><add url=\"{resource}.axd/{*pathInfo}\"/></ignoreRoutes>" +
                "<routes><add name=\"second\" url=\"b/{id}\" order=\"2\"><defaults><add name=\"controller\" value=\"B\"/></defaults><data><add name=\"TokenServiceId\" value=\"s1\"/></data></add>" +
                "<add name=\"first\" url=\"a\" order=\"1\"/>" +
                "<add name=\"unknownHandler\" url=\"c\" handler=\"No.Such.Handler, Nowhere\"/>" +
                "<add name=\"noUrl\"/></routes>" +
                "</routeTable></routing></obrotro.deliveryservices>" +
                "<other><routeTable><routes><add name=\"other\" url=\"d\"/></routes></routeTable></other>");
            // The collection starts with a route of its own. The first assertion below shows that
            // this route does not survive mapping.
            var routes = new RouteCollection { new Route("stale", new MvcRouteHandler()) };

            RouteHelper.MapAllRoutes(configuration, routes);

            // The ignored url comes first. Then "a" (order 1) comes ahead of "b/{id}" (order 2),
            // even though it is declared after it. The other section's route comes last. The route
            // naming an unresolvable handler type and the route with no url are both absent.
            Assert.Equal(new[] { "{resource}.axd/{*pathInfo}", "a", "b/{id}", "d" }, routes.Cast<Route>().Select(route => route.Url));
            // A route with no handler attribute is mapped with an MvcRouteHandler.
            Assert.IsType<MvcRouteHandler>(routes.Cast<Route>().ElementAt(1).RouteHandler);
            var second = routes.Cast<Route>().ElementAt(2);
            // The route's defaults and data child elements become its Defaults and DataTokens.
            Assert.Equal("B", second.Defaults["controller"]);
            Assert.Equal("s1", second.DataTokens["TokenServiceId"]);
        }

        [Fact]
        public void RoutesSharingAUrlAreBothMappedUnderTheirNames()
        {
            // Two routes share the url "x/{id}" and differ only in name and order.
            var configuration = TestConfiguration.Load("sameUrl",
                "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"routing\" type=\"" + TestConfiguration.RoutingSectionType + "\"/></sectionGroup>",
                "<obrotro.deliveryservices><routing><routeTable><routes>" +
                "<add name=\"get\" url=\"x/{id}\" order=\"1\"><constraints><add name=\"id\" value=\"\\d+\"/></constraints></add>" +
                "<add name=\"any\" url=\"x/{id}\" order=\"2\"/></routes>" +
                "</routeTable></routing></obrotro.deliveryservices>");
            var routes = new RouteCollection();

            RouteHelper.MapAllRoutes(configuration, routes);

            Assert.Equal(2, routes.Count);
            // Both routes are kept. The name "any" finds the second mapped route, so the name
            // index is keyed by route name, not by url.
            Assert.Same(routes[1], routes["any"]);
        }

        [Fact]
        public void EndpointsAreTheRoutesWithAnIdThenTheListedOnesAndAnIdMayStandOnce()
        {
            const string sections = "<sectionGroup name=\"obrotro.deliveryservices\"><section name=\"routing\" type=\"" + TestConfiguration.RoutingSectionType + "\"/></sectionGroup>";
            // These routes are reused by both loads below. Only "a" carries a non-empty
            // endpointId. "empty" has an empty one, and "noId" has capabilities but no id.
            const string routes = "<routeTable><routes>" +
                "<add name=\"a\" url=\"a/v1\" endpointId=\"A\" capabilities=\"x, y\"/>" +
                "<add name=\"empty\" url=\"e\" endpointId=\"\"/>" +
                "<add name=\"noId\" url=\"n\" capabilities=\"z\"/>" +
                "<add name=\"plain\" url=\"p\"/></routes></routeTable>";
            TestConfiguration.Load("endpoints", sections,
                "<obrotro.deliveryservices><routing hostBaseUrl=\"http://store.example\">" + routes +
                "<endpoints><add id=\"B\" url=\"https://auth.example/b\"/></endpoints></routing></obrotro.deliveryservices>");

            // The section is parsed from the file just written. The configuration object returned
            // by Load is discarded here.
            var configuration = new RoutingSectionParser().CreateRoutingConfiguration();

            Assert.Equal("http://store.example", configuration.HostBaseUrl);
            // With no serviceName attribute, the service name is an empty string, not null.
            Assert.Equal("", configuration.ServiceName);
            // Endpoints come from the routes first, and only "a" qualifies; the endpoints element
            // adds B after it. The empty and missing ids give no endpoint.
            Assert.Equal(new[] { "A", "B" }, configuration.Endpoints.Select(endpoint => endpoint.Id));
            // The comma-separated capabilities are split and trimmed: "x, y" gives "x" and "y".
            Assert.Equal(new[] { "x", "y" }, configuration.Endpoints[0].Capabilities);
            // A route's endpoint url is relative to the host; the listed endpoint's url is
            // absolute.
            Assert.False(configuration.Endpoints[0].IsAbsoluteUrl);
            Assert.True(configuration.Endpoints[1].IsAbsoluteUrl);

            TestConfiguration.Load("duplicates", sections,
                "<obrotro.deliveryservices><routing>" + routes +
                "<endpoints><add id=\"A\" url=\"https://auth.example/a\"/></endpoints></routing></obrotro.deliveryservices>");
            // The second file lists id A again under endpoints. The duplicate is refused with an
            // exception whose message names the id.
            var error = Assert.Throws<ConfigurationErrorsException>(() => new RoutingSectionParser().CreateRoutingConfiguration());
            Assert.Contains("A", error.Message);
            // A SectionName that matches no section also ends in a ConfigurationErrorsException.
            Assert.Throws<ConfigurationErrorsException>(() => new RoutingSectionParser { SectionName = "missing" }.CreateRoutingConfiguration());
        }
    }
}
