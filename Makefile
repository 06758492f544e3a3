# make test: builds everything (stand-ins, library, example, tests) and runs the tests under mono.
# make example: runs the example against stubs/machine.ini and the registry seed in stubs/registry.
NUGET := $(shell dotnet nuget locals global-packages -l | sed 's/^global-packages: *//')
XUNIT := $(NUGET)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe

.PHONY: build test example

build:
	dotnet build tests/GARVERA.UnitInfo.Tests.csproj
	dotnet build example/Example.csproj

# Each run gets a fresh registry: HKLM under MONO_REGISTRY_PATH, HKCU under $HOME/.mono/registry.
test: build
	tmp=$$(mktemp -d) && mkdir -p $$tmp/machine $$tmp/home && \
	MONO_REGISTRY_PATH=$$tmp/machine HOME=$$tmp/home mono $(XUNIT) tests/bin/Debug/net48/GARVERA.UnitInfo.Tests.dll -noshadow; \
	rc=$$?; rm -rf $$tmp; exit $$rc

example:
	dotnet build example/Example.csproj
	tmp=$$(mktemp -d) && mkdir -p $$tmp/machine $$tmp/home/.mono/registry && \
	cp -r stubs/registry/LocalMachine $$tmp/machine/ && cp -r stubs/registry/CurrentUser $$tmp/home/.mono/registry/ && \
	UNITINFO_MACHINE=$(CURDIR)/stubs/machine.ini MONO_REGISTRY_PATH=$$tmp/machine HOME=$$tmp/home mono example/bin/Debug/net48/Example.exe; \
	rc=$$?; rm -rf $$tmp; exit $$rc
