#!/usr/bin/env python3
"""Stand-in for Xamarin.Android's resource build step: Debian's aapt compiles the project's
resources (with those of the libraries it uses) and makes R, which this writes as the C#
Resource class.

An application keeps the numeric ids its Resource.Designer.cs already gives; every other resource
gets the next free id of its type (the ids are pinned for aapt through a public.xml). A library
gets aapt's own ids in non-constant fields, which the application's values replace at run time,
as on a device. File names keep their letter case in C# (aapt itself takes lower case only).
"""
import argparse, os, re, shutil, subprocess, sys
import xml.etree.ElementTree as ET

CSHARP_TYPE = {'anim': 'Animation', 'dimen': 'Dimension', 'attr': 'Attribute', 'bool': 'Boolean', 'xml': 'Xml'}
TYPE_IDS = {'attr': 0x01, 'drawable': 0x02, 'layout': 0x03, 'anim': 0x04, 'color': 0x05, 'dimen': 0x06,
            'style': 0x07, 'string': 0x08, 'array': 0x09, 'integer': 0x0a, 'id': 0x0b, 'menu': 0x0c, 'bool': 0x0d}
ANDROID = '{http://schemas.android.com/apk/res/android}'


def csharp_type(t):
    return CSHARP_TYPE.get(t, t[0].upper() + t[1:])


def designer_ids(path):
    """(C# type, name) -> value of `public const int name = value;` in a Resource.Designer.cs."""
    ids, current = {}, None
    for line in open(path, encoding='utf-8'):
        m = re.search(r'partial class (\w+)', line)
        if m:
            current = m.group(1)
        m = re.search(r'public (?:const|static) int (\w+) = (-?\d+);', line)
        if m and current:
            ids[(current, m.group(1))] = int(m.group(2))
    return ids


def stage(res_dirs, staged):
    """Copies the resources with lower-case file names; returns {(type, lower name): name}."""
    shutil.rmtree(staged, ignore_errors=True)
    names = {}
    for res in res_dirs:
        for folder in sorted(os.listdir(res)):
            src = os.path.join(res, folder)
            if not os.path.isdir(src):
                continue
            os.makedirs(os.path.join(staged, folder), exist_ok=True)
            for f in sorted(os.listdir(src)):
                base, ext = os.path.splitext(f)
                if folder.split('-')[0] != 'values':
                    names[(folder.split('-')[0], base.lower())] = base
                shutil.copy(os.path.join(src, f), os.path.join(staged, folder, (base.lower() if folder != 'values' else base) + ext))
    return names


def declared(staged):
    """Every (type, name) the staged resources define, ids included, and the ids values files define."""
    found, value_ids = set(), set()
    for folder in os.listdir(staged):
        kind = folder.split('-')[0]
        for f in os.listdir(os.path.join(staged, folder)):
            path = os.path.join(staged, folder, f)
            root = ET.parse(path).getroot() if f.endswith('.xml') else None
            if kind == 'values':
                for e in root:
                    t = e.get('type', e.tag) if e.tag == 'item' else {'string-array': 'array', 'integer-array': 'array', 'declare-styleable': None}.get(e.tag, e.tag)
                    if t and e.get('name'):
                        found.add((t, e.get('name')))
                        if t == 'id':
                            value_ids.add(e.get('name'))
                    for a in (e.findall('attr') if e.tag == 'declare-styleable' else []):
                        found.add(('attr', a.get('name')))
            else:
                found.add((kind, os.path.splitext(f)[0]))
            if root is not None:
                for e in root.iter():
                    for v in e.attrib.values():
                        m = re.match(r'@\+id/(\w+)$', v)
                        if m:
                            found.add(('id', m.group(1)))
    return found, value_ids


def main():
    p = argparse.ArgumentParser()
    p.add_argument('--manifest', required=True, help='AndroidManifest.xml; made with the namespace as package when missing')
    p.add_argument('--res', action='append', default=[])
    p.add_argument('--designer', help="the application's Resource.Designer.cs; omit for a library")
    p.add_argument('--namespace', required=True)
    p.add_argument('--out', required=True)
    p.add_argument('--work', required=True)
    a = p.parse_args()
    res_dirs = [r for r in a.res if os.path.isdir(r)]
    os.makedirs(a.work, exist_ok=True)
    if not os.path.exists(a.manifest):
        a.manifest = os.path.join(a.work, 'AndroidManifest.xml')
        with open(a.manifest, 'w') as f:
            f.write(f'<manifest xmlns:android="http://schemas.android.com/apk/res/android" package="{a.namespace.lower()}"/>\n')
    staged = os.path.join(a.work, 'res')
    names = stage(res_dirs, staged)
    existing = designer_ids(a.designer) if a.designer else {}
    resources, value_ids = declared(staged)
    if a.designer:
        used = set(existing.values())
        public = []
        for t, name in sorted(resources):
            value = existing.get((csharp_type(t), names.get((t, name), name)))
            if value is None:
                value = (0x7f << 24) | (TYPE_IDS[t] << 16)
                while value in used:
                    value += 1
                used.add(value)
            public.append((t, name, value))
        os.makedirs(os.path.join(staged, 'values'), exist_ok=True)
        with open(os.path.join(staged, 'values', 'zz_public.xml'), 'w') as f:
            f.write('<resources>\n')
            for t, name, value in public:
                if t == 'id' and name not in value_ids:
                    f.write(f'  <item type="id" name="{name}"/>\n')
                f.write(f'  <public type="{t}" name="{name}" id="0x{value:08x}"/>\n')
            f.write('</resources>\n')
    symbols = os.path.join(a.work, 'symbols')
    os.makedirs(symbols, exist_ok=True)
    cmd = ['aapt', 'package', '-f', '-m', '-J', symbols, '--auto-add-overlay', '-M', a.manifest, '-S', staged,
           '-I', '/usr/share/android-framework-res/framework-res.apk', '--output-text-symbols', symbols]
    if not a.designer:
        cmd.append('--non-constant-id')
    run = subprocess.run(cmd, capture_output=True, text=True)
    if run.returncode != 0:
        sys.exit('aapt failed:\n' + run.stdout + run.stderr)
    groups = {}
    for line in open(os.path.join(symbols, 'R.txt')):
        kind, t, name, value = line.split(None, 3)
        if kind != 'int' or t == 'styleable':
            continue
        name = names.get((t, name), name)
        if (csharp_type(t), name) in existing:
            continue
        groups.setdefault(csharp_type(t), []).append((name, int(value.strip(), 16)))
    with open(a.out, 'w') as f:
        f.write('// Made by stubs/Android/build/aapt.py from the resources, with Debian\'s aapt.\n#pragma warning disable 1591\n')
        if a.designer:
            f.write(f'[assembly: global::Android.Runtime.ResourceDesignerAttribute("{a.namespace}.Resource", IsApplication = true)]\n')
        f.write(f'namespace {a.namespace}\n{{\n    public partial class Resource\n    {{\n')
        if not a.designer:
            f.write('        static Resource() => global::Android.Runtime.ResourceIdManager.UpdateIdValues();\n\n')
        for t in sorted(groups):
            f.write(f'        public partial class {t}\n        {{\n')
            if not a.designer:
                f.write(f'            static {t}() => global::Android.Runtime.ResourceIdManager.UpdateIdValues();\n')
            for name, value in sorted(groups[t]):
                f.write(f'            public {"const" if a.designer else "static"} int {name} = {value};\n')
            f.write('        }\n\n')
        f.write('    }\n}\n')


if __name__ == '__main__':
    main()
