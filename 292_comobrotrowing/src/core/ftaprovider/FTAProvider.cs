/*
 * Makes document resources launchable. For each resource typed as a document but not as an
 * application, it asks the same source for applications that play the document's file extension.
 * It then picks a player and gives the document an FTALaunch that starts that player with the
 * document's URL. The returned status is the highest-precedence one among the original result and
 * each player lookup.
 */
namespace com.obrotro.wing.core.ftaprovider {
using System;
using System.Collections.Generic;
using com.obrotro.wing;
using com.obrotro.wing.types;
using com.obrotro.wing.core.mpssource;
using com.obrotro.wing.core.xmlclient;
using System.CodeDom.Compiler;
using InternalAPI.MPSSourceApi;

	public class FTAProvider : ITransformer {
		public FTAProvider(IProvider provider) {
			if (provider == null){
				throw new ArgumentNullException("provider");
			}
			_provider = provider;
		}


		public QueryResult findResources(Query query, Context env) {
			var result = Source.findResources(query, env);
			var newStatus = result.Status;
			foreach (Resource resource in result.Resources) {
				var types = resource.GetResourceTypes();
				if (types != null) {
					var isFileType = false;
					var isApp = false;
					foreach (var type in types) {
						// All types are scanned, so a resource tagged as both document and
						// application is skipped.
						if (type == "Obrotro.MPS.Document") {
							isFileType = true;
						} else if(type == "Obrotro.MPS.Application"){
							isApp = true;
						}
					}
					if (isFileType && !isApp) {
						var docStatus = convertDocument(resource, env);
						if (docStatus.isHigherPrecedenceThan(newStatus)) {
							newStatus = docStatus;
						}
					}
				}
			}
			// Resources are converted in place; only the status may differ from the source's
			// result.
			return new QueryResult(result.Resources, newStatus);
		}
		
		public IProvider Source
        {
            get { return _provider; }
        }

		public void Dispose()
		{
		}

		public static String getFileExtension(String filename)
		{
			if (filename == null) {
				return null;
			}
			// Examples: "report.pdf" gives ".PDF", "a.b.txt" gives ".TXT", "archive." and "README"
			// give null; the dot is kept and the result is uppercased.
			var lastDotIndex = filename.LastIndexOf(".", StringComparison.Ordinal);
			return (lastDotIndex != -1  && lastDotIndex != (filename.Length - 1)) ? filename.Substring(lastDotIndex).ToUpper() : null;
		}

		public static Query constructPlayerQuery(String extension) {	
			// Both rules apply to the same resource, and the extension arrives in
			// getFileExtension's form, such as ".PDF".
			var query = new Query
				                {
					                Rules =
						                {
							                new QueryRule("Obrotro.ResourceType", QueryOperator.EQUALS,
							                              "Obrotro.MPS.Application"),
							                new QueryRule("Obrotro.MPS.PlaysFileExtension", QueryOperator.EQUALS,
							                              extension)
						                }
				                };
			return query;
		}

		private static Resource findBestPlayer(IEnumerable<Resource> players, String extension) {
			if (players == null || extension == null) {
				return null;
			}
			// The first supporting player is kept as a fallback, while a farm-default file type
			// returns at once; with players A (supports, not default) and B (supports, default), B
			// wins, otherwise A.
			Resource anyPlayer = null;
			
			foreach (var player in players) {
				var fileTypes = player.GetFileTypes();
				if (fileTypes != null) {
					foreach (var type in fileTypes) {
						if (type.supportsExtension(extension)) {
							anyPlayer =  anyPlayer ?? player;
							if (type.IsFarmDefault) {
								return player;
							}
						}
					}
				}
			}
			return anyPlayer;
		}
		
		private QueryStatus convertDocument(Resource doc, Context env) {
			var accessUrl = doc.GetAccessUrl();
			var query = findPlayers(accessUrl, env);
			var players = query.Resources;
			// If no player is found, the document is left unchanged, but the lookup's status is
			// still returned.
			var exe = findBestPlayer(players, getFileExtension(accessUrl));
			if (exe != null) {
				// If the player has no launch, the FTALaunch constructor throws ArgumentException.
				var exeLaunch = MPSBehaviourExtensions.GetLaunch(exe);
				var launch = new FTALaunch(exeLaunch, accessUrl);
				doc.SetLaunch(launch);
				// After conversion the document also counts as an application, and it takes the
				// player's access client types.
				doc.SetResourceTypes(new [] {"Obrotro.MPS.Document", "Obrotro.MPS.Application"});
				doc.SetAccessClientTypes(exe.GetAccessClientTypes());			
			}
			return query.Status;
		}

		private QueryResult findPlayers(String path, Context env) {
			var extension = getFileExtension(path);
			// Without an extension, the source is not queried and an empty result is used.
			var query = extension == null ? QueryResult.empty() : Source.findResources(constructPlayerQuery(extension), env);
			return query;
		}
 
		private readonly IProvider _provider;
	}
	
	public class FTAProviderFactory : ITransformerFactory {
		public ITransformer CreateTransformer(StaticEnvironmentAdaptor staticEnv, IProvider source, com.obrotro.wing.config.Configuration configuration, System.Collections.Generic.Dictionary<String, dynamic> parameters) {
			// The configuration and parameters are not used.
			return new FTAProvider(source);
		}
	}
}
