/*
 * Keeps the policy templates, built from .gpt documents embedded in extension assemblies and from
 * .gpt files in a per-user folder, and writes the non-read-only ones back to those files. The
 * collection is built on the first read of Templates. LoadDocument caches each file's COM document
 * by file name, and LoadTemplates, Refresh and Save release cache entries as templates come and
 * go. Save groups templates by file and hands each document to SaveDocument. Calls into IGPF are
 * made under a lock on that object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Obrotro.GroupPolicy.DataModel.ContainerData;
using Obrotro.GroupPolicy.DataModel.Resources;
using Obrotro.GroupPolicy.Filters;
using Obrotro.GroupPolicy.Utilities;
using Obrotro.GroupPolicy.Utilities.Transactions;
using ScriptingLib;
using Phase = Obrotro.GroupPolicy.Filters.Phase;

namespace Obrotro.GroupPolicy.DataModel.Templates
{
    public class TemplateScope : IScope
    {
        private static readonly string TemplateDirectory = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Obrotro\GroupPolicy\Templates";
        /// <summary>
        /// Cached documents keyed by bare file name inside TemplateDirectory; each dropped entry is
        /// released with ComDisposer.Release, and stream documents never go here.
        /// </summary>
        private readonly Dictionary<string, IGPFDocument> _documents = new Dictionary<string, IGPFDocument>();

        /// <summary>
        /// Null until the Templates getter first runs; Add, Delete, Refresh and Save use it
        /// directly.
        /// </summary>
        private FilterSetCollection<Template> _templates;
        private readonly Unity.IUnityContainer _container;

        internal TemplateScope()
        {
            // Child of the shared model container; templates are built with it and LoadTemplates
            // registers the collection in it.
            _container = Obrotro.GroupPolicy.Utilities.ContainerExtensions.CreateChildContainer2(GpoModelContainer.GetContainer());
        }

        public ReadOnlyTransactionalCollection<Template> Templates
        {
            get
            {
                // Each call wraps the same underlying collection in a new read-only object.
                if (_templates == null)
                {
                    _templates = LoadTemplates();
                }

                return new ReadOnlyTransactionalCollection<Template>(_templates);
            }
        }

        /// <summary>
        /// Create a "blank" Template
        /// </summary>
        internal Template Create(Phase phase)
        {
            // The result is not put in the collection; Add does that separately.
            return new Template(_container, phase);
        }

        /// <summary>
        /// Adds the provided template to the collection
        /// </summary>
        internal void Add(Template toCreate)
        {
            _templates.Add(toCreate);
        }

        internal void Delete(IEnumerable<Template> toDelete)
        {
            // Every template is checked before any is removed: for {A, B} with B read-only, the
            // exception is built from B's name and A stays.
            var roTmpl = toDelete.FirstOrDefault(t => t.ReadOnly);
            if (roTmpl != null)
            {
                throw new InvalidOperationException(Strings.DeleteReadOnlyTemplate(roTmpl.Name));
            }

            foreach (var template in toDelete)
            {
                _templates.Remove(template);
            }
        }

        public void Refresh(bool force)
        {
            if (!force)
            {
                return;
            }


            // Emptying the cache makes the LoadDocument calls below read every file from disk
            // again.
            foreach (var document in _documents.Values)
            {
                ComDisposer.Release(document);
            }

            _documents.Clear();
            // Editable templates start as removal candidates; each one still found in a file is
            // taken off this list, and the rest go at the end.
            var toRemove = new List<Template>(_templates.Where(t => !t.ReadOnly));
            {

                try
                {
                    var gpf = _container.Resolve<IGPF>();
                    var groups = from fullPath in Directory.GetFiles(TemplateDirectory, "*.gpt")
                                 let file = Path.GetFileName(fullPath)
                                 let doc = LoadDocument(gpf, file)
                                 from IGPFGroup gpfGroup in doc.Groups.Cast<IGPFGroup>()
                                 let name = SelbeVelExtensions.DecodeName(gpfGroup)
                                 select new { name, gpfGroup, file };

                    foreach (var group in groups)
                    {
                        // Names are matched case-insensitively against candidates only, so a file
                        // group named like a read-only template is added as new. Example: editable
                        // A and B, with files holding B and C, reloads B in place, adds C and
                        // removes A.
                        Template template = toRemove.FirstOrDefault(t => t.Name.Equals(group.name, StringComparison.OrdinalIgnoreCase));
                        if (template != null)
                        {
                            toRemove.Remove(template);
                            template.LoadDocument(group.gpfGroup, true);
                        }
                        else
                        {
                            _templates.Add(new Template(_container, group.gpfGroup, group.file));
                        }
                    }
                }
                catch (DirectoryNotFoundException)
                {
                }
                catch (FileNotFoundException)
                {
                }

                // This also runs after a missing folder or file stops the loop, so if the folder
                // is gone every editable template is removed.
                foreach (var t in toRemove)
                {
                    _templates.Remove(t);
                }
            }
        }

        private FilterSetCollection<Template> LoadTemplates()
        {

            IGPF gpf = _container.Resolve<IGPF>();
            var templates = new FilterSetCollection<Template>();
            _container.RegisterInstance(templates);
            // Embedded templates go in first; their stream documents are loaded but not cached.
            var embedded = from a in _container.Resolve<ExtensionAssemblies>().SelectMany(asm => (asm.GetManifestResourceNames()), (asm, resource) => new { asm, resource })
                           where a.resource.EndsWith(".gpt", StringComparison.OrdinalIgnoreCase)
                           let doc = LoadDocument(gpf, a.asm.GetManifestResourceStream(a.resource))
                           from IGPFGroup gpfGroup in doc.Groups.Cast<IGPFGroup>()
                           select new Template(_container, gpfGroup, a.asm);

            foreach (var template in embedded)
            {
                templates.Add(template);
            }

            try
            {
                var filePaths = Directory.GetFiles(TemplateDirectory, "*.gpt").Select(fullPath => new { fullPath, file = Path.GetFileName(fullPath) });
                var groupsInPath = from a in filePaths
                                   let doc = LoadDocument(gpf, a.file)
                                   from IGPFGroup gpfGroup in doc.Groups.Cast<IGPFGroup>()
                                   select new { a, gpfGroup };

                // This filter is evaluated lazily while the loop below adds templates, so a name
                // is skipped if it matches an embedded template or one added from an earlier
                // group. If two files both hold group X, only the first becomes a template, and
                // the comparison is case-sensitive.
                var notInEmbedded = groupsInPath.Where(a => !templates.Select(t => t.Name).Contains(SelbeVelExtensions.DecodeName(a.gpfGroup)));
                var fromPath = from a in notInEmbedded
                               select new Template(_container, a.gpfGroup, a.a.file);
                foreach (var template in fromPath)
                {
                    templates.Add(template);
                }

                // Documents whose groups were all skipped back no template, so they are not kept.
                foreach (var file in _documents.Keys.Except(templates.Where(t => !t.ReadOnly).Select(t => t.FileName)).ToArray())
                {
                    ComDisposer.Release(_documents[file]);
                    _documents.Remove(file);
                }
            }
            catch (DirectoryNotFoundException)
            {
            }
            catch (FileNotFoundException)
            {
            }

            return templates;
        }


        /// <summary>
        /// Wraps the stream in a ComStream and loads it into a new resultant-target document, which
        /// is not cached.
        /// </summary>
        private static IGPFDocument LoadDocument(IGPF gpf, Stream stream)
        {
            lock (gpf)
            {
                var comStream = new ComStream(stream);
                var rtn = gpf.CreateDocument(GPFDocumentTarget.GPFTarget_RESULTANT);
                rtn.Load(comStream, String.Empty, StreamDocumentFlags);
                return rtn;
            }
        }

        private static int StreamDocumentFlags
        {
            get
            {
                // Used only for stream documents; file loads and saves use
                // TemplateManager.TemplateDocumentFlags.
                return 0x10260;
            }
        }


        private IGPFDocument LoadDocument(IGPF gpf, string file)
        {
            //we save a ref to loaded files so that we dont have to always reload a file (loading is slow)

            IGPFDocument rtn = _documents.ValueOrDefault(file);
            if (rtn != null)
            {
                return rtn;
            }

            lock (gpf)
            {
                try
                {
                    rtn = gpf.CreateDocument(GPFDocumentTarget.GPFTarget_RESULTANT);
                    rtn.Load(TemplateDirectory, file, TemplateManager.TemplateDocumentFlags);
                }
                catch (FileNotFoundException)
                {
                    // A missing file or folder yields an empty document, which is still cached, so
                    // a file is loaded at most once. Save relies on this to start documents for
                    // new template files.
                    rtn = gpf.CreateDocument(GPFDocumentTarget.GPFTarget_RESULTANT);
                }
                catch (DirectoryNotFoundException)
                {
                    rtn = gpf.CreateDocument(GPFDocumentTarget.GPFTarget_RESULTANT);
                }

                _documents[file] = rtn;
            }
            return rtn;
        }



        public void Save()
        {
            IGPF gpf = _container.Resolve<IGPF>();
            var groupedByFile = from template in _templates
                                where !template.ReadOnly
                                group template by template.FileName;

            //remove any files we dont have in our group
            var toDelete = _documents.Keys.Except(groupedByFile.Select(g => g.Key)).ToArray();

            foreach (string key in toDelete)
            {

                ComDisposer.Release(_documents[key]);
                _documents.Remove(key);
                // Besides dropping the cached document, this deletes the .gpt file from
                // TemplateDirectory.
                File.Delete(Path.Combine(TemplateDirectory, key));
            }

            // This is deferred, so dupeDoc is looked up only when output is enumerated, after the
            // loop below has cached empty documents for new files. Looking it up earlier would
            // give new files a null document.
            var toSave = from g in groupedByFile
                         let dupeDoc = _documents.ValueOrDefault(g.Key)
                         select new { g, dupeDoc };

            var toCreate = from a in groupedByFile.Select(g => g.Key).Except(_documents.Keys)
                           select a;

            // The folder is created only when at least one file is new.
            if ((toCreate.Any()) && (!Directory.Exists(TemplateDirectory)))
            {
                Directory.CreateDirectory(TemplateDirectory);
            }

            foreach (string create in toCreate)
            {
                LoadDocument(gpf, create);
            }

            // Regroups the templates by their document, so SaveDocument is called once per file.
            var output = from a in toSave
                         from template in a.g
                         group template by a.dupeDoc
                         into docGroup
                         select new { doc = docGroup.Key, templates = docGroup };

            foreach (var a in output)
            {
                SaveDocument(gpf, a.doc, a.templates);
            }
        }

        private void SaveDocument(IGPF gpf, IGPFDocument doc, IEnumerable<Template> templates)
        {
            // Validation and save results, plus unwrapped groups and settings, go to swallower,
            // which is disposed when this block ends.
            using (var swallower = new ComDisposer())
            {
                doc.Namespace = "Obrotro.Policy.Templates";
                doc.EnsureMetaData(swallower, "Version", Scope.CurrentVersion.ToString());

                foreach (Template t in templates)
                {
                    t.SaveDocument(doc, true);
                }

                // Groups in the document with no matching template, compared case-insensitively,
                // are removed along with their settings so deleted templates vanish from the file.
                // A group skipped at load for an embedded template of the same name is kept.
                var empties = swallower.Unwrap<IGPFGroup>(doc.Groups).Where(g => !templates.Any(t => SelbeVelExtensions.DecodeName(g).Equals(t.Name, StringComparison.OrdinalIgnoreCase))
                    && !_templates.Any(t => t.ReadOnly && t.Name == SelbeVelExtensions.DecodeName(g))).ToArray();
                foreach (IGPFGroup group in empties)
                {
                    foreach (var setting in swallower.Unwrap<IGPFSetting>(group.Settings))
                    {
                        setting.Delete();
                    }
                    group.Delete();
                }

                lock (gpf)
                {
                    // The document is saved before this result is checked, so when Log.Dump
                    // returns false the file is already written and then the exception is thrown.
                    bool success = Log.Dump(swallower.Add(doc.Validate()), "Save::Validate");

                    swallower.Add(doc.Save(TemplateDirectory, templates.FirstOrDefault().FileName, TemplateManager.TemplateDocumentFlags));

                    if (!success)
                    {
                        throw new InvalidOperationException("Validation failed");
                    }
                }
            }
        }
    }
}
